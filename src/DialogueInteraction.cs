/*
 * Runs a conversation when interacted with, showing one line at a time through the shared
 * DialogueBox and advancing on each Finished event. After the last line it can pass control to a
 * DialogueChoice and then react to that choice's result. It can end the game, free the player and
 * interactor (losing a chance on a wrong answer), or move itself to layer 2. OnFinish stays
 * subscribed until one of the ending branches removes it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogueInteraction : Interaction
{
    private Interactor interactor;
    public string speakerName;
    [TextArea]
    public string[] dialogueLines;
    public DialogueChoice dialogueChoice;
    public bool isMale = true;
    public float typeSpeedModifier = 1f;
    public bool lockPlayer = true;
    private int index;

    public bool lastInteraction = true;
    public bool endGame = false;
    public bool gameOver = false;
    public override string Prompt
    {
        get
        {
            return "Talk to " + speakerName;
        }
    }
    /* If you want to carry-on and use the OnInteract captures, straight away.
     * Called from external script */
    public void StartDialogue(Interactor interactor)
    {
        OnInteract(interactor);
    }
    protected override void OnInteract(Interactor interactor)
    {
        // With no lines, the interactor stays usable and nothing subscribes to Finished.
        if (dialogueLines.Length == 0)
        {
            return;
        }
        this.interactor = interactor;
        interactor.canInteract = false;
        index = 0;
        if (lockPlayer)
        {
            LockPlayer(true);
        }
        DialogueBox.Instance.Show(speakerName, dialogueLines[0], isMale, typeSpeedModifier);
        DialogueBox.Instance.Finished += OnFinish;
    }

    private void OnFinish()
    {
        index++;

        if (index < dialogueLines.Length)
        {
            DialogueBox.Instance.Show(speakerName, dialogueLines[index]);
        }
        else if (index == dialogueLines.Length && dialogueChoice != null)
        {
            // Clears the box text while the answer buttons are up.
            DialogueBox.Instance.Show(speakerName, string.Empty);
            dialogueChoice.ShowMultipleChoice(speakerName);
        }
        else if(endGame == true)
        {
            DialogueBox.Instance.Hide();
            DialogueBox.Instance.Finished -= OnFinish;
            GameObject.Find("UI").GetComponent<ScreenFader>().EndGame();
        }
        else if (lastInteraction == true || dialogueChoice == null || !dialogueChoice.IsCorrect())
        {
            interactor.canInteract = true;
            if (lockPlayer)
            {
                LockPlayer(false);
            }
            Transform parent = transform;
            // Climbs until reaching the root or an object whose parent is named "Enemies"; the
            // GameOver component is read from there.
            while(parent.parent != null && parent.parent.name !="Enemies")
            {
                parent = parent.parent;
            }
            // A chance is lost only when this dialogue is flagged gameOver and the answer was
            // wrong.
            if (dialogueChoice != null && !dialogueChoice.IsCorrect() && gameOver)
            {
                parent.gameObject.GetComponent<GameOver>().UpdateChances(-1);
            }
            DialogueBox.Instance.Hide();
            DialogueBox.Instance.Finished -= OnFinish;
        }
        else
        {
            // Layer 2 is Unity's built-in Ignore Raycast layer. The handler stays subscribed and
            // the player stays locked here.
            gameObject.layer = 2;
        }

        
    }

    private void LockPlayer(bool value)
    {
        // Locking means disabling the scene's PointClickPlayer component, if one exists.
        PointClickPlayer player = FindObjectOfType<PointClickPlayer>();
        if (player != null)
        {
            player.enabled = !value;
        }
    }
}
