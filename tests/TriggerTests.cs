/*
 * Dialogue trigger zones in the example's scene: who sets them off, whom they lock, and what follows
 * the talk.
 */
using UnityEngine;
using Xunit;

public class TriggerTests : SceneTest
{
    /// <summary>
    /// The base constructor runs first and empties the scene, so each test builds its DemoScene on
    /// a clean scene.
    /// </summary>
    private readonly DemoScene scene;

    public TriggerTests()
    {
        scene = new DemoScene();
    }

    private static DialogueTrigger Zone(string tag, bool deactivateOnTrigger)
    {
        // The zone spans z 2.5 to 3.5 around x = 10. A visitor at z = 0 is outside it until moved
        // to z = 3.
        GameObject zone = Box("Zone", new Vector3(10f, 1f, 3f), new Vector3(2f, 2f, 1f));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        DialogueTrigger trigger = Host.Add<DialogueTrigger>(zone);
        trigger.speakerName = "Sign";
        trigger.dialogueLines = new string[] { "Welcome.", "Go on." };
        trigger.lockPlayer = true;
        // A visitor triggers the zone only when its tag matches this one. An Untagged box leaves
        // it idle.
        trigger.tag = tag;
        trigger.deactivateOnTrigger = deactivateOnTrigger;
        return trigger;
    }

    // Moves a box with the given tag into the zone, then out again.
    private static void Enter(string tag)
    {
        GameObject visitor = Box("Visitor " + tag, new Vector3(10f, 1f, 0f), new Vector3(1f, 1f, 1f), tag);
        // One step outside the zone comes before the move in, so the move is seen as an entry. The
        // visitor is destroyed afterwards so later entries start fresh.
        Host.Step(0.25f);
        visitor.transform.position = new Vector3(10f, 1f, 3f);
        Host.Step(0.25f);
        Object.Destroy(visitor);
    }

    private void TalkThrough()
    {
        Wait(1f);
        // Each line is checked after a second's wait. After the second Submit the Dialogue object
        // is gone.
        Assert.Equal("Welcome.", scene.dialogueBox.lineText.text);
        Press("Submit");
        Wait(1f);
        Assert.Equal("Go on.", scene.dialogueBox.lineText.text);
        Press("Submit");
        Assert.Null(GameObject.Find("Dialogue"));
    }

    [Fact]
    public void WalkingIntoTheZonePlaysItsLinesLockingThePlayerAndStartsTheShipTiming()
    {
        Ground();
        // The player stands at (10, 0, 0) and walks +z into the zone within the first second.
        Motor motor = Actor<PlayerActor>(new Vector3(10f, 0f, 0f));
        PlayerShip ship = Host.Add<PlayerShip>(Host.Create("Ship"));
        Zone("Player", true);
        Input.SetAxis("Vertical", 1f);
        Run(1f);
        // Locking takes control away, and a zone set to deactivate is removed right away.
        Assert.False(PlayerActor.Instance.CanControl);
        Assert.Null(GameObject.Find("Zone"));
        Run(1f);
        Assert.False(motor.IsMoving);
        // The player stays stopped and the ship does not start timing until the talk is over.
        Assert.False(ship.isTiming);

        TalkThrough();
        Assert.True(PlayerActor.Instance.CanControl);
        Assert.True(ship.isTiming);
        Run(0.5f);
        // The forward axis is still held, so the motor moves again as soon as control returns.
        Assert.True(motor.IsMoving);
    }

    [Fact]
    public void AnotherTagDoesNothingAndWithoutAPlayerActorTheFirstPersonControllerIsLocked()
    {
        // This test has no PlayerActor, so locking disables the FirstPersonController and the
        // talk's end enables it again.
        UnityStandardAssets.Characters.FirstPerson.FirstPersonController controller =
            Host.Add<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>(Host.Create("First Person"));
        Zone("Player", true);
        Enter("Untagged");
        Assert.Null(GameObject.Find("Dialogue"));
        Assert.True(controller.enabled);

        Enter("Player");
        Assert.False(controller.enabled);
        TalkThrough();
        Assert.True(controller.enabled);
    }

    [Fact]
    public void AKeptZonePlaysAllItsLinesEachTimeAndTaggedEndEndsTheGame()
    {
        Zone("end", false);
        Enter("end");
        TalkThrough();
        // A kept zone survives its talk, and entering again plays both lines again.
        Assert.NotNull(GameObject.Find("Zone"));
        Enter("end");
        TalkThrough();
        Wait(1f);
        // A second after the second talk, an object named The End exists.
        Assert.NotNull(GameObject.Find("The End"));
    }

    [Fact]
    public void KeptZonesTaggedPlayer1AndPlayer2SwapTheTwoPlayers()
    {
        DialogueTrigger trigger = Zone("Player1", false);
        Host.Add<ObjectEnableInteraction>(trigger.gameObject);
        trigger.player1 = Host.Create("Player1");
        trigger.player2 = Host.Create("Player2");
        // Player2 starts inactive. Each talk through the zone disables the active player and
        // enables the other.
        trigger.player2.SetActive(false);
        Enter("Player1");
        TalkThrough();
        Assert.Null(GameObject.Find("Player1"));
        Assert.NotNull(GameObject.Find("Player2"));

        // The zone is retagged so the Player2 visitor can trigger it for the swap back.
        trigger.tag = "Player2";
        Enter("Player2");
        TalkThrough();
        Assert.NotNull(GameObject.Find("Player1"));
        Assert.Null(GameObject.Find("Player2"));
    }
}
