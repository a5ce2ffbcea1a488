/*
 * Talking, answering, ending the game, chances, switching object sets and interaction prompts,
 * stepped in the example's scene.
 */
using UnityEngine;
using Xunit;

public class DialogueTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new DialogueTests for each Fact, so every test starts from its own DemoScene.
    /// </summary>
    private readonly DemoScene scene;

    public DialogueTests()
    {
        scene = new DemoScene();
    }

    /// <summary>
    /// Interact opens the guard's dialogue, and each Wait lets the box show its line. The two
    /// Submits pass the lines Halt! and Friend or foe?, after which the answer buttons follow when
    /// a choice is set.
    /// </summary>
    private static void TalkThroughTheLines()
    {
        Press("Interact");
        Wait(1f);
        Press("Submit");
        Wait(1f);
        Press("Submit");
    }

    /// <summary>
    /// SetChoice answers by button index, where 0 is Friend and 1 is Foe in this scene, and the
    /// wait lets the reply appear.
    /// </summary>
    private void AnswerAfterTheLines(int choice)
    {
        TalkThroughTheLines();
        DialogueBox.Instance.SetChoice(choice);
        Wait(1f);
    }

    [Fact]
    public void TalkingShowsTheLinesOneAtATimeAndFreesThePlayerAfterTheLast()
    {
        scene.dialogue.dialogueChoice = null;
        scene.dialogue.lastInteraction = true;
        PointClickPlayer walker = Host.Add<PointClickPlayer>(Host.Create("Walker"));
        int finished = 0;
        scene.dialogueBox.Finished += () => finished++;
        // One step runs first so that the prompt is set before Interact is pressed.
        Host.Step(0.25f);
        Assert.Equal("Talk to Guard", scene.prompt.text);

        // While talking, both interaction and the point-and-click walker are switched off.
        Press("Interact");
        Assert.False(scene.interactor.canInteract);
        Assert.False(walker.enabled);
        Wait(1f);
        Assert.Equal(string.Empty, scene.prompt.text);
        Assert.Equal("Guard", scene.dialogueBox.nameText.text);
        Assert.Equal("Halt!", scene.dialogueBox.lineText.text);

        // Finished fires once per closed line: it reaches 1 after the first Submit and 2 after the
        // last. The last Submit also removes the Dialogue object and frees the player.
        Press("Submit");
        Wait(1f);
        Assert.Equal(1, finished);
        Assert.Equal("Friend or foe?", scene.dialogueBox.lineText.text);

        Press("Submit");
        Assert.Equal(2, finished);
        Assert.Null(GameObject.Find("Dialogue"));
        Assert.True(scene.interactor.canInteract);
        Assert.True(walker.enabled);
        Host.Step(0.25f);
        Assert.Equal("Talk to Guard", scene.prompt.text);

        // Without a choice, a dialogue that is not the last interaction frees the player too.
        scene.dialogue.lastInteraction = false;
        TalkThroughTheLines();
        Assert.True(scene.interactor.canInteract);
        Assert.True(walker.enabled);
        Assert.Null(GameObject.Find("Dialogue"));
    }

    [Fact]
    public void ADialogueWithoutLinesDoesNothing()
    {
        // With no lines, Interact opens nothing and interaction stays on.
        scene.dialogue.dialogueLines = new string[0];
        Host.Step(0.25f);
        Press("Interact");
        Assert.True(scene.interactor.canInteract);
        Assert.Null(GameObject.Find("Dialogue"));
    }

    [Fact]
    public void TheCorrectAnswerSwitchesTheGateStartsTheReplyAndHidesTheGuard()
    {
        Host.Step(0.25f);
        TalkThroughTheLines();
        Assert.Equal("Friend", GameObject.Find("Button1").transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("Foe", GameObject.Find("Button2").transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Null(GameObject.Find("Button3"));

        // No Finished while a choice is awaited.
        Press("Submit");
        Assert.NotNull(GameObject.Find("Button1"));

        // The buttons are gone within a step, but Gate is still found until the wait. The swap to
        // Open Gate therefore happens later, behind the fade.
        DialogueBox.Instance.SetChoice(0);
        Host.Step(0.25f);
        Assert.Null(GameObject.Find("Button1"));
        Assert.True(scene.choice.IsCorrect());
        Assert.NotNull(GameObject.Find("Gate"));
        Wait(1f);
        Assert.Equal("The gate is yours.", scene.dialogueBox.lineText.text);
        Assert.Null(GameObject.Find("Gate"));
        Assert.NotNull(GameObject.Find("Open Gate"));
        Wait(1f);

        Press("Submit");
        // The guard ends on layer 2, which Physics.Raycast without a mask skips, and its prompt is
        // empty after the next step. The correct answer leaves chances at 1.
        Assert.Equal(2, scene.dialogue.gameObject.layer);
        Assert.True(scene.interactor.canInteract);
        Assert.Equal(1, scene.gameOver.chances);
        Host.Step(0.25f);
        Assert.Equal(string.Empty, scene.prompt.text);
    }

    [Fact]
    public void AWrongAnswerShowsItsReplyAndCostsAChanceOnlyOnAGameOverDialogue()
    {
        Host.Step(0.25f);
        // Answer 1 is the wrong one. Its reply shows, and closing it takes chances from 1 to 0
        // while the Gate stays.
        AnswerAfterTheLines(1);
        Assert.Equal("Then begone!", scene.dialogueBox.lineText.text);
        Press("Submit");
        Assert.Equal(0, scene.gameOver.chances);
        Assert.NotNull(GameObject.Find("Gate"));
        Assert.True(scene.interactor.canInteract);

        // With gameOver off, the same wrong answer leaves chances at 0.
        scene.dialogue.gameOver = false;
        AnswerAfterTheLines(1);
        Press("Submit");
        Assert.Equal(0, scene.gameOver.chances);
    }

    [Fact]
    public void LosingTheLastChanceEndsInGameOverWithoutThePlayer()
    {
        // From 0 chances, a wrong answer goes to -1. The Player is gone at once, but Game Over
        // appears only after the fade reaches alpha 1.
        scene.gameOver.chances = 0;
        Host.Step(0.25f);
        AnswerAfterTheLines(1);
        Press("Submit");
        Assert.Equal(-1, scene.gameOver.chances);
        Assert.Null(GameObject.Find("Player"));
        Assert.Null(GameObject.Find("Game Over"));
        Wait(1f);
        Assert.Equal(1f, scene.fader.fadeImage.color.a);
        Assert.NotNull(GameObject.Find("Game Over"));
    }

    [Fact]
    public void AnEndGameDialogueFadesToTheEndScreen()
    {
        // With no choice and endGame set, closing the single line removes the dialogue. After the
        // fade, The End shows and Game Over does not.
        scene.dialogue.dialogueChoice = null;
        scene.dialogue.endGame = true;
        scene.dialogue.dialogueLines = new string[] { "Farewell." };
        Host.Step(0.25f);
        Press("Interact");
        Wait(1f);
        Press("Submit");
        Assert.Null(GameObject.Find("Dialogue"));
        Wait(1f);
        Assert.Equal(1f, scene.fader.fadeImage.color.a);
        Assert.NotNull(GameObject.Find("The End"));
        Assert.Null(GameObject.Find("Game Over"));
    }

    [Fact]
    public void EnableDisablerSwitchesAtOnceOrBehindAFadeOutAndIn()
    {
        EnableDisabler switcher = scene.dialogue.GetComponent<EnableDisabler>();
        Host.Step(0.25f);
        // With the fade on, the swap waits until alpha reaches 1 after one second, and alpha is
        // back to 0 a second later.
        switcher.StartEnableDisable();
        Assert.NotNull(GameObject.Find("Gate"));
        Wait(1f);
        Assert.Equal(1f, scene.fader.fadeImage.color.a);
        Assert.Null(GameObject.Find("Gate"));
        Assert.NotNull(GameObject.Find("Open Gate"));
        Wait(1f);
        Assert.Equal(0f, scene.fader.fadeImage.color.a);

        // Without the fade the swap is immediate, and the exchanged arrays here turn Gate back on
        // and Open Gate off.
        switcher.enableFade = false;
        switcher.enableComponents = new GameObject[] { scene.gate };
        switcher.disableComponents = new GameObject[] { scene.openGate };
        switcher.StartEnableDisable();
        Assert.NotNull(GameObject.Find("Gate"));
        Assert.Null(GameObject.Find("Open Gate"));
    }

    [Fact]
    public void InteractionPromptsShowAndOnlyTheObjectSwitchActs()
    {
        // The guard is switched off so that the lever, and later the wheel, at (0, 1, 2) give the
        // only prompts.
        scene.dialogue.gameObject.SetActive(false);
        GameObject lever = Box("Lever", new Vector3(0f, 1f, 2f), new Vector3(1f, 1f, 1f));
        CharSwitchInteraction charSwitch = Host.Add<CharSwitchInteraction>(lever);
        charSwitch.interactionMessage = "Switch character";
        Host.Step(0.25f);
        Assert.Equal("Switch character", scene.prompt.text);
        // The character switch shows its prompt, but Interact leaves interaction on and the Gate
        // unchanged.
        Press("Interact");
        Assert.True(scene.interactor.canInteract);
        Assert.NotNull(GameObject.Find("Gate"));

        lever.SetActive(false);
        ObjectEnableInteraction objectSwitch = Host.Add<ObjectEnableInteraction>(Box("Wheel", new Vector3(0f, 1f, 2f), new Vector3(1f, 1f, 1f)));
        objectSwitch.interactionMessage = "Open the gate";
        objectSwitch.enableObject = scene.openGate;
        objectSwitch.disableObject = scene.gate;
        Host.Step(0.25f);
        Assert.Equal("Open the gate", scene.prompt.text);
        // The object switch acts at once, turning Gate off and Open Gate on.
        Press("Interact");
        Assert.Null(GameObject.Find("Gate"));
        Assert.NotNull(GameObject.Find("Open Gate"));
    }

    [Fact]
    public void TheShortShowKeepsTheVoiceAndSpeedLastGiven()
    {
        DialogueBox box = scene.dialogueBox;
        string played = Printed(() =>
        {
            // The first Show sets the voice and speed. The second Show, given only a name and a
            // line, is expected to keep them, and the printed output names a female voice.
            box.Show("Nurse", "Short.", false, 2f);
            box.Show("Nurse", "A line of forty characters, more or less.");
            Host.Step(0.25f);
        });
        Assert.Contains("female voice", played);
        // Removing "female voice" first keeps its own "male voice" substring from matching.
        Assert.DoesNotContain("male voice", played.Replace("female voice", string.Empty));
        // After one 0.25 s step, 15 of the 41 characters are shown, and Submit then shows the
        // whole line.
        Assert.Equal(15, box.lineText.text.Length);
        Press("Submit");
        Assert.Equal("A line of forty characters, more or less.", box.lineText.text);
    }
}
