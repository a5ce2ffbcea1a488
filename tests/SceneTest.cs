/*
 * Base of the tests: each starts on an empty scene, and the scenes share the engine, so the tests
 * run one at a time. Frames last a quarter second unless a test steps its own.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Quit();
    }

    protected static void Press(string button)
    {
        Input.PressButton(button);
        Host.Step(0.25f);
    }

    protected static void Wait(float seconds)
    {
        Host.Step(0.25f, (int)(seconds * 4f));
    }

    protected static GameObject Box(string name, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        GameObject box = Host.Create(name, null, tag);
        box.transform.position = position;
        Host.Add<BoxCollider>(box).size = size;
        return box;
    }

    // Steps physics-sized frames.
    protected static void Run(float seconds)
    {
        Host.Step(0.02f, (int)(seconds / 0.02f + 0.5f));
    }

    protected static void Ground()
    {
        Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
    }

    // A Motor whose capsule stands on the transform's position, as Motor expects.
    protected static Motor Actor<T>(Vector3 position, string tag = "Player") where T : Component, new()
    {
        GameObject actor = Host.Create("Actor", null, tag);
        actor.transform.position = position;
        Host.Add<T>(actor);
        Motor motor = actor.GetComponent<Motor>();
        motor.CapsuleCollider.center = new Vector3(0f, 1f, 0f);
        return motor;
    }

    // What the engine prints while the action runs: played clips among it.
    protected static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
