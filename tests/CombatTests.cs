/*
 * Enemy melee, invaders, spawners and the player's ship, stepped in small scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CombatTests : SceneTest
{
    // Marks the objects that a spawner makes; a prefab gets no Awake, its copies do.
    private class Spawned : MonoBehaviour
    {
        /// <summary>
        /// The list is static, so it outlives a single test. The spawner test clears it before each
        /// phase so that only the copies made in that phase are counted.
        /// </summary>
        public static readonly List<Spawned> all = new List<Spawned>();

        private void Awake()
        {
            all.Add(this);
        }
    }

    /// <summary>
    /// Builds an enemy whose attacker and attack share the enemy's transform as origin and use the
    /// same range. An attackLayers of ~0 sets every layer bit, and the child named Swing is the
    /// visual that the tests look up by name.
    /// </summary>
    private static MeleeAttack Enemy(float range)
    {
        GameObject enemy = Host.Create("Enemy");
        EnemyAttacker attacker = Host.Add<EnemyAttacker>(enemy);
        MeleeAttack attack = Host.Add<MeleeAttack>(enemy);
        attacker.attack = attack;
        attacker.origin = attack.origin = enemy.transform;
        attacker.range = attack.range = range;
        attack.attackLayers = ~0;
        attack.damage = 10f;
        attack.cooldown = 1f;
        attack.visual = Host.Create("Swing", enemy.transform);
        attack.visualShowTime = 0.5f;
        return attack;
    }

    [Fact]
    public void AnEnemyStrikesThePlayerInRangeOncePerCooldownAndFlashesItsVisual()
    {
        // Hero's box front is at z 1.0, inside range 2. The first 0.25 s step strikes, taking 25
        // to 15 and showing Swing. At 0.75 s, half a second later, Swing is hidden but the
        // one-second cooldown still holds. At 1.25 s the second strike leaves 5, and the next
        // strike within Wait(1f) drops health below zero, after which the test expects the Hero
        // gone.
        Enemy(2f);
        Health health = Host.Add<Health>(Box("Hero", new Vector3(0f, 0f, 1.5f), new Vector3(1f, 1f, 1f), "Player"));
        health.health = 25f;
        Host.Step(0.25f);
        Assert.Equal(15f, health.health);
        Assert.NotNull(GameObject.Find("Swing"));
        Host.Step(0.25f, 2);
        Assert.Null(GameObject.Find("Swing"));
        Assert.Equal(15f, health.health);
        Host.Step(0.25f, 2);
        Assert.Equal(5f, health.health);
        Assert.NotNull(GameObject.Find("Swing"));
        Wait(1f);
        Assert.Null(GameObject.Find("Hero"));
    }

    [Fact]
    public void AnEnemyLeavesAlonePlayersOutOfRangeAndOtherTags()
    {
        Enemy(2f);
        // Far's nearest face is at z 2.5, beyond range 2. The Crate has no Player tag, so even
        // when moved to z 1.5 it keeps its 100 health.
        Health far = Host.Add<Health>(Box("Far", new Vector3(0f, 0f, 3f), new Vector3(1f, 1f, 1f), "Player"));
        Health other = Host.Add<Health>(Box("Crate", new Vector3(0f, 0f, -1.5f), new Vector3(1f, 1f, 1f)));
        Wait(1f);
        Assert.Null(GameObject.Find("Swing"));
        Assert.Equal(100f, far.health);

        other.transform.position = new Vector3(0f, 0f, 1.5f);
        Wait(1f);
        Assert.Equal(100f, other.health);
        Assert.Equal(100f, far.health);
    }

    [Fact]
    public void AnInvaderDescendsAndVanishesOnAHitWithItsClipButNotOnAProjectile()
    {
        // The Ship box at the origin is what the descending invader runs into.
        Box("Ship", Vector3.zero, new Vector3(1f, 1f, 1f));
        Invader invader = Host.Add<Invader>(Box("Invader", new Vector3(0f, 3f, 0f), new Vector3(1f, 1f, 1f)));
        invader.speed = 2f;
        invader.attackClip = new AudioClip { name = "crash" };
        GameObject shielded = Box("Shielded", new Vector3(5f, 1.5f, 0f), new Vector3(1f, 1f, 1f));
        Host.Add<Invader>(shielded);
        // Shielded's only neighbour is a Shot with speed 0. The test expects Shielded to survive,
        // so contact with a projectile alone is not meant to remove an invader.
        Host.Add<Projectile>(Box("Shot", new Vector3(5f, 0f, 0f), new Vector3(0.2f, 0.2f, 0.2f))).speed = 0f;

        // Speed 2 over two 0.25 s steps lowers the invader from y 3 to 2.
        Host.Step(0.25f, 2);
        Assert.Equal(2f, invader.transform.position.y, 4);
        // Printed captures console output, and the crash clip is expected to be played there once
        // the invader reaches the Ship.
        string played = Printed(() => Wait(1f));
        Assert.False(invader);
        Assert.Contains("Playing crash", played);
        Assert.True(shielded);
    }

    [Fact]
    public void ASpawnerMakesTimedWavesInsideItsRangeOrOneWaveWhenDestroyedButNotOnQuit()
    {
        Spawned.all.Clear();
        GameObject prefab = Host.Prefab("Invader");
        Host.Add<Spawned>(prefab);
        GameObject timed = Host.Create("Timed");
        timed.transform.position = new Vector3(10f, 0f, 0f);
        Spawner spawner = Host.Add<Spawner>(timed);
        spawner.objectPrefabs = new GameObject[] { prefab };
        spawner.spawnTime = 1f;
        spawner.minWaveCount = 2;
        spawner.maxWaveCount = 4;
        spawner.spawnRange = new Vector3(4f, 0f, 2f);
        // Three 0.25 s steps reach 0.75 s, short of spawnTime 1, so nothing spawns yet. The fourth
        // step reaches 1 s and brings one wave of 2 to 4 copies.
        Host.Step(0.25f, 3);
        Assert.Empty(Spawned.all);
        Host.Step(0.25f);
        Assert.InRange(Spawned.all.Count, 2, 4);
        // spawnRange (4, 0, 2) is a full size centred on the spawner, so offsets stay within ±2 on
        // x, ±1 on z and 0 on y.
        foreach (Spawned spawned in Spawned.all)
        {
            Vector3 offset = spawned.transform.position - timed.transform.position;
            Assert.True(Mathf.Abs(offset.x) <= 2f && offset.y == 0f && Mathf.Abs(offset.z) <= 1f);
        }

        Spawned.all.Clear();
        spawner.spawnOnDestroy = true;
        // With spawnOnDestroy set, two seconds pass with no timed wave, and the single wave comes
        // only from Destroy.
        Wait(2f);
        Assert.Empty(Spawned.all);
        Object.Destroy(timed);
        Host.Step(0.25f);
        Assert.InRange(Spawned.all.Count, 2, 4);

        Spawned.all.Clear();
        Spawner quitting = Host.Add<Spawner>(Host.Create("Quitting"));
        quitting.objectPrefabs = spawner.objectPrefabs;
        quitting.spawnOnDestroy = true;
        // A spawner that ends because the application quits is expected to spawn nothing.
        Host.Quit();
        Assert.Empty(Spawned.all);
    }

    [Fact]
    public void TheShipFliesSidewaysShootsAnInvaderDownAndTimesOnlyWhileTiming()
    {
        GameObject ship = Box("Ship", Vector3.zero, new Vector3(1f, 1f, 1f));
        PlayerShip playerShip = Host.Add<PlayerShip>(ship);
        playerShip.firePoint = Host.Create("Muzzle", ship.transform).transform;
        playerShip.firePoint.position = new Vector3(0f, 1.5f, 0f);
        playerShip.projectilePrefab = Host.Prefab("Shot");
        Host.Add<BoxCollider>(playerShip.projectilePrefab).size = new Vector3(0.2f, 0.2f, 0.2f);
        Projectile shot = Host.Add<Projectile>(playerShip.projectilePrefab);
        shot.damage = 5f;
        GameObject invader = Box("Invader", new Vector3(1.25f, 5f, 0f), new Vector3(1f, 1f, 1f));
        Host.Add<Invader>(invader);
        Host.Add<Health>(invader).health = 5f;

        // Half a second at full right input moves the ship to x 2.5, which is five units a second.
        // The following quarter second at full left input puts it back at x 1.25, under the
        // invader.
        Input.SetAxis("Horizontal", 1f);
        Wait(0.5f);
        Assert.Equal(new Vector3(2.5f, 0f, 0f), ship.transform.position);
        Assert.Equal(0f, playerShip.time);
        Input.SetAxis("Horizontal", -1f);
        Host.Step(0.25f);
        Input.SetAxis("Horizontal", 0f);
        Input.PressButton("Fire1");
        Host.Step(0.25f);
        Assert.NotNull(GameObject.Find("Shot"));
        // The 5-damage shot meets the invader's 5 health, so the test expects both the invader and
        // the shot to be gone.
        Run(1f);
        Assert.False(invader);
        Assert.Null(GameObject.Find("Shot"));

        // time stays 0 until isTiming is set. With it set, one second of waiting adds exactly 1.
        playerShip.isTiming = true;
        Wait(1f);
        Assert.Equal(1f, playerShip.time);
    }
}
