/*
 * Stand-in for the rest of Unity that the game touches (Unity itself is not rebuilt): Time, Input
 * with setters for the host, a pinhole Camera on an 800 by 600 screen, and a renderer, sound and UI
 * that draw and play nothing: Debug prints, and playing a clip prints what plays.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains("mouse " + button); }

        // The host's side: an axis keeps its value until set again; a press lasts one frame.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void PressButton(string buttonName) { buttonsDown.Add(buttonName); }
        public static void PressMouseButton(int button) { buttonsDown.Add("mouse " + button); }
        internal static void Clear() { axes.Clear(); buttonsDown.Clear(); }
    }

    public class Camera : Behaviour
    {
        private const float ScreenWidth = 800f, ScreenHeight = 600f, FieldOfView = 60f;

        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float scale = MathF.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) / (ScreenHeight * 0.5f);
            Vector3 local = new Vector3((position.x - ScreenWidth * 0.5f) * scale, (position.y - ScreenHeight * 0.5f) * scale, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Console.WriteLine("Playing " + clip.name + " at " + position);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is used; scenes are built by the host.
    internal static class SceneManager
    {
    }
}
