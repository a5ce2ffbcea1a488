/*
 * Spawns waves of random prefabs inside a box centred on this transform, either on a repeating
 * timer or once when this object is destroyed. The isQuitting flag stops destroy-time spawning
 * during application shutdown.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
    public GameObject[] objectPrefabs;
    public float spawnTime;
    private float spawnTimer;
    public bool spawnOnDestroy;

    public int minWaveCount;
    public int maxWaveCount;

    public Vector3 spawnRange;

    private bool isQuitting;
    // Use this for initialization
    void Start () {
        spawnTimer = 0;
	}
	
	// Update is called once per frame
	void Update () {
        spawnTimer += Time.deltaTime;
        // The timer keeps running in spawnOnDestroy mode but only triggers waves in timed mode.
        if (!spawnOnDestroy && spawnTimer >= spawnTime)
        {
            SpawnWave();
            spawnTimer = 0;
        }
	}

    private void SpawnWave()
    {
        // Integer Random.Range excludes its upper bound, so min 2 and max 4 give 2, 3 or 4
        // objects.
        int waveCount = Random.Range(minWaveCount, maxWaveCount + 1);
        for (int i = 0; i < waveCount; i++)
        {
            // create a random enemy
            int randomIndex = Random.Range(0, objectPrefabs.Length);
            // objectPrefabs must not be empty.
            GameObject enemy = objectPrefabs[randomIndex];

            // find a spawn location
            float randomX = Random.Range(-spawnRange.x*0.5f, spawnRange.x*0.5f);
            float randomY = Random.Range(-spawnRange.y * 0.5f, spawnRange.y * 0.5f);
            float randomZ = Random.Range(-spawnRange.z * 0.5f, spawnRange.z * 0.5f);

            // Offsets span half the size each way, so spawnRange (4,0,2) covers x from -2 to 2 and
            // z from -1 to 1 around the spawner.
            Vector3 spawnPosition = transform.position + new Vector3(randomX, randomY, randomZ);

            // instantiate it
            Instantiate(enemy, spawnPosition, transform.rotation);
        }
    }
    private void OnApplicationQuit()
    {
        isQuitting = true;
    }

    // if we aren't spawnOnDestroy, then don't worry
    void OnDestroy()
    {
        // Objects are also destroyed when the application quits, and the flag keeps that from
        // spawning a wave.
        if (!isQuitting && spawnOnDestroy)
        {
            SpawnWave();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.25f);
        Gizmos.DrawWireCube(transform.position, spawnRange);
    }
}
