// Stand-in for the Unity engine's player loop, input, time, screen and cursor: only the members
// that the plugins and the game stand-in call, plus what the host stand-in needs to run frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    /// <summary>
    /// The engine's loop: Awake once when a behaviour is added, then each frame Update, LateUpdate
    /// and OnGUI of every live behaviour, called by name whether private or not.
    /// </summary>
    public static class Engine
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static void Reset()
        {
            behaviours.Clear();
            Camera.all.Clear();
            Camera.main = null;
            RenderSettings.fog = false;
            RenderSettings.fogStartDistance = 0f;
            RenderSettings.fogEndDistance = 300f;
            RenderSettings.ambientLight = new Color(0f, 0f, 0f);
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Input.keysDown.Clear();
            GUI.skin = new GUISkin();
            GUI.color = Color.white;
        }

        public static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// Runs one frame and returns the lines that the GUI drew in it.
        /// </summary>
        public static List<string> RunFrame()
        {
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live) Call(b, "Update");
            foreach (MonoBehaviour b in live) Call(b, "LateUpdate");
            GUI.lines.Clear();
            GUI.sliders = 0;
            foreach (MonoBehaviour b in live) Call(b, "OnGUI");
            Input.keysDown.Clear();
            GUI.click = null;
            GUI.slideIndex = 0;
            GUI.dragX = GUI.dragY = 0f;
            return new List<string>(GUI.lines);
        }

        private static void Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public enum KeyCode
    {
        Insert,
        F1,
        F2,
        F3,
        F4,
        F6
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Time
    {
        public static float unscaledDeltaTime = 0.02f;
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }
    }
}
