/*
 * Shows up to four answer buttons on "Canvas", waits for the DialogueBox to report a pick, then
 * shows that answer's reply text. On the correct answer it runs the EnableDisabler and starts a
 * secondary DialogueInteraction. DialogueInteraction later reads IsCorrect to decide whether the
 * player loses a chance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DialogueChoice : MonoBehaviour
{
    /// <summary>
    /// Must be at most 4 and no more than buttonText's length. choiceText needs an entry for every
    /// index a button can report.
    /// </summary>
    public int choices;

    [TextArea]
    public string[] choiceText;
    public string[] buttonText;
    public string correctChoice;
    public GameObject SecondaryInteraction;
    private GameObject[] button;
    private Text[] textObjects;
    private int choice;
    private string speakerName;
    private EnableDisabler enableDisabler;
    private Interactor interactor;
    private bool isCorrect = false;
    // Use this for initialization
    void Start()
    {
        enableDisabler = gameObject.GetComponent<EnableDisabler>();
        GameObject canvas = GameObject.Find("Canvas");
        interactor = GameObject.Find("Player").GetComponent<Interactor>();
        isCorrect = false;
        // Fixed at four, matching the Button1 to Button4 children; each label is the Text on a
        // button's first child.
        button = new GameObject[4];
        textObjects = new Text[4];

        button[0] = canvas.transform.FindChild("Button1").gameObject;
        button[1] = canvas.transform.FindChild("Button2").gameObject;
        button[2] = canvas.transform.FindChild("Button3").gameObject;
        button[3] = canvas.transform.FindChild("Button4").gameObject;


        for (int i = 0; i <= 3; i++)
        {
            textObjects[i] = button[i].transform.GetChild(0).GetComponent<Text>();
        }

        UpdateNames();
    }

    private void UpdateNames()
    {
        for (int i = 0; i < choices; i++)
        {
            textObjects[i].text = buttonText[i];
        }
    }

    IEnumerator WaitForChoice()
    {
        // -2 is the waiting value set in ShowMultipleChoice, and this polls once per frame until
        // the box reports something else.
        while (DialogueBox.Instance.GetChoice() == -2)
        {
            yield return null;
        }
        ShowDialogue(DialogueBox.Instance.GetChoice());
    }

    public void ShowMultipleChoice(string speakerName)
    {
        UpdateNames();
        // Reset before the coroutine starts, otherwise an earlier pick would be read at once.
        DialogueBox.Instance.SetChoice(-2);
        isCorrect = false;
        for (int i = 0; i < choices; i++)
        {
            button[i].SetActive(true);
        }
        this.speakerName = speakerName;
        StartCoroutine(WaitForChoice());
    }

    private void HideMultipleChoice()
    {
        for (int i = 0; i < choices; i++)
        {
            button[i].SetActive(false);
        }
    }

    private void ShowDialogue(int index)
    {
        HideMultipleChoice();
        DialogueBox.Instance.Show(speakerName, choiceText[index]);
        DialogueBox.Instance.SetChoice(-1);
        // Without an EnableDisabler, replies still show but isCorrect never turns true.
        if (enableDisabler == null)
        {
            Debug.Log("No Enabler, ending dialogue");
        }
        else
        {
            // Correctness compares label strings. With correctChoice "Yes" and buttonText
            // {"No","Yes"}, index 1 counts as correct.
            if (correctChoice == buttonText[index])
            {
                enableDisabler.StartEnableDisable();
                // ShowMultipleChoice sets it back to false for each new question.
                isCorrect = true;
                if (SecondaryInteraction == null)
                {
                    Debug.Log("No secondary interaction found");
                }
                else
                {
                    DialogueInteraction dialogue = SecondaryInteraction.GetComponent<DialogueInteraction>();
                    // Activated first so the secondary dialogue runs on an active object.
                    SecondaryInteraction.SetActive(true);
                    dialogue.StartDialogue(interactor);
                }
            }
        }
    }

    public bool IsCorrect()
    {
        return isCorrect;
    }
}
