/*
 * Builds the example's scene in code, as the Unity editor would: the fader on "UI", the dialogue box,
 * the prompt and the answer buttons on "Canvas", a "Player" with an Interactor, and a guard among
 * "Enemies" who asks a question, opens the gate behind a fade on the right answer and takes a chance
 * on a wrong one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoScene
{
    public ScreenFader fader;
    public DialogueBox dialogueBox;
    public Text prompt;
    public Interactor interactor;
    public DialogueInteraction dialogue;
    public DialogueChoice choice;
    public GameOver gameOver;
    public GameObject gate;
    public GameObject openGate;

    public DemoScene()
    {
        GameObject ui = Host.Create("UI");
        fader = Host.Add<ScreenFader>(ui);
        fader.fadeImage = Host.Add<Image>(Host.Create("Fade", ui.transform));
        fader.endGameScreen = Hidden("The End", ui.transform);
        fader.gameOverScreen = Hidden("Game Over", ui.transform);

        GameObject canvas = Host.Create("Canvas");
        dialogueBox = Host.Add<DialogueBox>(canvas);
        dialogueBox.box = Hidden("Dialogue", canvas.transform);
        dialogueBox.nameText = Label("Name", dialogueBox.box.transform);
        dialogueBox.lineText = Label("Line", dialogueBox.box.transform);
        dialogueBox.maleVoice = new AudioClip { name = "male voice" };
        dialogueBox.femaleVoice = new AudioClip { name = "female voice" };
        prompt = Label("Prompt", canvas.transform);
        for (int i = 1; i <= 4; i++)
        {
            Label("Label", Hidden("Button" + i, canvas.transform).transform);
        }

        GameObject player = Host.Create("Player", null, "Player");
        player.transform.position = new Vector3(0f, 1f, 0f);
        interactor = Host.Add<Interactor>(player);
        interactor.promptText = prompt;

        gate = Host.Create("Gate");
        openGate = Hidden("Open Gate", null);

        GameObject guard = Host.Create("Guard", Host.Create("Enemies").transform);
        guard.transform.position = new Vector3(0f, 1f, 2f);
        Host.Add<BoxCollider>(guard);
        gameOver = Host.Add<GameOver>(guard);
        gameOver.chances = 1;
        EnableDisabler enableDisabler = Host.Add<EnableDisabler>(guard);
        enableDisabler.enableComponents = new GameObject[] { openGate };
        enableDisabler.disableComponents = new GameObject[] { gate };
        enableDisabler.enableFade = true;

        choice = Host.Add<DialogueChoice>(guard);
        choice.choices = 2;
        choice.buttonText = new string[] { "Friend", "Foe" };
        choice.choiceText = new string[] { "Pass, friend.", "Then begone!" };
        choice.correctChoice = "Friend";
        choice.SecondaryInteraction = Hidden("Guard Reply", guard.transform);
        DialogueInteraction reply = Host.Add<DialogueInteraction>(choice.SecondaryInteraction);
        reply.speakerName = "Guard";
        reply.dialogueLines = new string[] { "The gate is yours." };

        dialogue = Host.Add<DialogueInteraction>(guard);
        dialogue.speakerName = "Guard";
        dialogue.dialogueLines = new string[] { "Halt!", "Friend or foe?" };
        dialogue.dialogueChoice = choice;
        dialogue.lastInteraction = false;
        dialogue.gameOver = true;
    }

    private static GameObject Hidden(string name, Transform parent)
    {
        GameObject hidden = Host.Create(name, parent);
        hidden.SetActive(false);
        return hidden;
    }

    private static Text Label(string name, Transform parent)
    {
        return Host.Add<Text>(Host.Create(name, parent));
    }
}
