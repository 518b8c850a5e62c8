// Stand-in for the Unity engine's immediate-mode GUI. No renderer, keyboard or mouse: each control
// writes a text line of what is on screen this frame, and a click, slide or drag given for the
// frame is answered by the control it names, the way the real controls return their new value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            onNormal = new GUIStyleState { background = other.onNormal.background, textColor = other.onNormal.textColor };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
        }
    }

    public class GUISkin
    {
        public GUIStyle window = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle box = new GUIStyle();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;

        // What the host gives for this frame: the text of the control to click, the number of the
        // slider to move (from 1) with its new value, and how far to drag the window's title bar.
        public static string click;
        public static int slideIndex;
        public static float slideValue;
        public static float dragX, dragY;

        internal static readonly List<string> lines = new List<string>();
        internal static int sliders;
        private static Rect window;
        private static string indent = "";

        public static void Box(Rect position, string text, GUIStyle style)
        {
            lines.Add($"{indent}box {position} alpha {color.a:F2}: {text}");
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            window = clientRect;
            int line = lines.Count;
            lines.Add("");
            indent = "  ";
            func(id);
            indent = "";
            lines[line] = $"window \"{text}\" {window}";
            return window;
        }

        public static void DragWindow(Rect position)
        {
            // The drag is taken as starting at the middle of the window's title bar.
            if ((dragX != 0f || dragY != 0f) && position.Contains(window.width / 2, 10f))
            {
                window.x += dragX;
                window.y += dragY;
                dragX = dragY = 0f;
            }
        }

        internal static bool Clicked(string text)
        {
            if (click == null || !text.Contains(click)) return false;
            click = null;
            return true;
        }

        internal static void Line(string line)
        {
            lines.Add(indent + line);
        }
    }

    public static class GUILayout
    {
        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static void Label(string text, GUIStyle style)
        {
            GUI.Line("label: " + text);
        }

        public static bool Toggle(bool value, string text, GUIStyle style)
        {
            if (GUI.Clicked(text)) value = !value;
            GUI.Line((value ? "toggle [x]:" : "toggle [ ]:") + text);
            return value;
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Line("button: " + text);
            return GUI.Clicked(text);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            int number = ++GUI.sliders;
            if (number == GUI.slideIndex) value = Math.Clamp(GUI.slideValue, leftValue, rightValue);
            GUI.Line($"slider {number}: {value:0.###} ({leftValue:0.###}-{rightValue:0.###})");
            return value;
        }
    }
}
