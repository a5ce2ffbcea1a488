/*
 * Starts a conversation when a collider with the configured tag enters this trigger and steps
 * through the lines on DialogueBox Finished events. After the last line it unlocks the player.
 * When the object is kept after triggering, the tag also picks a follow-up: ending the game, or
 * swapping between player1 and player2 through ObjectEnableInteraction.
 */
using UnityEngine;

public class DialogueTrigger : MonoBehaviour
{
    public string speakerName;
    [TextArea]
    public string[] dialogueLines;
    public bool lockPlayer;
    /// <summary>
    /// This field hides the component's own tag inside the class, so CompareTag and the comparisons
    /// below use the inspector value.
    /// </summary>
    public string tag;
    private int index;
    private PlayerShip playerShip;
    public GameObject player1;
    public GameObject player2;
    public bool isMale = true;
    public float typeSpeedModifier = 1f;
    
    public bool deactivateOnTrigger = true;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag(tag))
        {
            if (dialogueLines.Length == 0)
            {
                return;
            }

            index = 0;
            playerShip = FindObjectOfType<PlayerShip>();
            if (lockPlayer)
            {
                LockPlayer(true);
            }
            DialogueBox.Instance.Show(speakerName, dialogueLines[0], isMale, typeSpeedModifier);
            DialogueBox.Instance.Finished += OnFinish;
            if (deactivateOnTrigger)
            {
                // Removing the object makes the trigger fire once. The tag-based follow-up in
                // OnFinish is reached only when this is false.
                Destroy(gameObject);
            }
        }
    }

    private void OnFinish()
    {
        index++;

        if (index < dialogueLines.Length)
        {
            DialogueBox.Instance.Show(speakerName, dialogueLines[index], isMale, typeSpeedModifier);
        }
        else
        {
            if (lockPlayer)
            {
                LockPlayer(false);
            }
            if (playerShip != null)
            {
                playerShip.isTiming = true;
            }
            DialogueBox.Instance.Hide();
            DialogueBox.Instance.Finished -= OnFinish;
            if (deactivateOnTrigger == false)
            {
                if (tag == "end")
                {
                    GameObject.Find("UI").GetComponent<ScreenFader>().EndGame();
                }
                else if (tag == "Player1")
                {
                    // Player1 hands over to player2, and Player2 passes the same two objects in
                    // swapped order.
                    gameObject.GetComponent<ObjectEnableInteraction>().StartEnableDisable(player2, player1);
                }
                else if (tag == "Player2")
                {
                    gameObject.GetComponent<ObjectEnableInteraction>().StartEnableDisable(player1, player2);
                }
            }

        }

    }

    private void LockPlayer(bool value)
    {
        // Prefers the PlayerActor singleton and stops its Motor so it doesn't coast while locked;
        // otherwise it toggles a FirstPersonController.
        PlayerActor player = PlayerActor.Instance;
        if (player != null)
        {
            player.CanControl = !value;
            if (!player.CanControl)
            {
                player.Motor.Stop();
            }
        }
        else
        {
            UnityStandardAssets.Characters.FirstPerson.FirstPersonController firstPersonController = FindObjectOfType<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();
            if (firstPersonController != null)
            {
                firstPersonController.enabled = !value;
            }
        }

    }
}
