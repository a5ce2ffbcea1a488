/*
 * The start: does Unity's part for the example scene and no more. It steps frames, taking one key a
 * line from standard input (e interact, an empty line submit, 1 to 4 click that answer button,
 * q quit), and prints the prompt, the dialogue box, the buttons and the screen as they change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        DemoScene scene = new DemoScene();
        string shown = null;
        string key = "start";
        while (key != null && key.Trim() != "q")
        {
            key = key.Trim();
            if (key == "e")
            {
                Input.PressButton("Interact");
            }
            else if (key == string.Empty)
            {
                Input.PressButton("Submit");
            }
            else if (key.Length == 1 && key[0] >= '1' && key[0] <= '4' && GameObject.Find("Button" + key) != null)
            {
                DialogueBox.Instance.SetChoice(key[0] - '1');
            }
            Host.Step(1f / 32f, 32);
            string now = Describe(scene);
            if (now != shown)
            {
                Console.WriteLine(now);
                shown = now;
            }
            key = Console.ReadLine();
        }
        Host.Quit();
    }

    private static string Describe(DemoScene scene)
    {
        List<string> lines = new List<string> { "Prompt: " + scene.prompt.text };
        if (GameObject.Find("Dialogue") != null)
        {
            lines.Add(scene.dialogueBox.nameText.text + ": " + scene.dialogueBox.lineText.text);
        }
        for (int i = 1; i <= 4; i++)
        {
            GameObject button = GameObject.Find("Button" + i);
            if (button != null)
            {
                lines.Add("[" + i + "] " + button.transform.GetChild(0).GetComponent<Text>().text);
            }
        }
        lines.Add("Chances: " + scene.gameOver.chances + ", gate " + (GameObject.Find("Gate") != null ? "closed" : "open")
            + ", screen " + (int)(scene.fader.fadeImage.color.a * 100f) + "% black");
        foreach (string screen in new string[] { "The End", "Game Over" })
        {
            if (GameObject.Find(screen) != null)
            {
                lines.Add("*** " + screen + " ***");
            }
        }
        return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }
}
