/*
 * The one dialogue box on screen. Show puts up a speaker and a line, plays the male or female voice
 * clip and types the line out at typeSpeed characters a second, scaled by the speaker's modifier;
 * the short Show keeps the last voice and speed. "Submit" completes a line still typing, else raises
 * Finished, but not while a choice is awaited (-2). The answer buttons report their pick through
 * SetChoice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour
{
    public static DialogueBox Instance { get; private set; }

    public event Action Finished;

    public GameObject box;
    public Text nameText;
    public Text lineText;
    public float typeSpeed = 30f;
    public AudioClip maleVoice;
    public AudioClip femaleVoice;

    private string line = string.Empty;
    private float typed;
    private bool isMale = true;
    private float typeSpeedModifier = 1f;
    private int choice = -1;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (Input.GetButtonDown("Submit"))
        {
            if (typed < line.Length)
            {
                typed = line.Length;
            }
            else if (choice != -2 && Finished != null)
            {
                Finished();
            }
        }
        typed = Mathf.Min(typed + typeSpeed * typeSpeedModifier * Time.deltaTime, line.Length);
        lineText.text = line.Substring(0, (int)typed);
    }

    public void Show(string speakerName, string text)
    {
        Show(speakerName, text, isMale, typeSpeedModifier);
    }

    public void Show(string speakerName, string text, bool isMale, float typeSpeedModifier)
    {
        this.isMale = isMale;
        this.typeSpeedModifier = typeSpeedModifier;
        box.SetActive(true);
        nameText.text = speakerName;
        line = text;
        typed = 0f;
        AudioClip voice = isMale ? maleVoice : femaleVoice;
        if (voice != null)
        {
            AudioSource.PlayClipAtPoint(voice, transform.position);
        }
    }

    public void Hide()
    {
        box.SetActive(false);
    }

    public int GetChoice()
    {
        return choice;
    }

    public void SetChoice(int choice)
    {
        this.choice = choice;
    }
}
