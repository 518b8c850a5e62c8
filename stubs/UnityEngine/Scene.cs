// Stand-in for the Unity engine's scene and value types: cameras, render settings, renderers,
// colours, rectangles and textures, with only the members that the plugins and the game call.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Unity prints a Color as RGBA with three decimals; this stub prints bare brackets with
        /// two, the form the tests look for.
        /// </summary>
        public override string ToString()
        {
            return $"({r:F2}, {g:F2}, {b:F2}, {a:F2})";
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(float px, float py)
        {
            return px >= x && px < x + width && py >= y && py < y + height;
        }

        public override string ToString()
        {
            return $"({x:0.#}, {y:0.#}, {width:0.#}, {height:0.#})";
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter
    }

    public class Camera
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public static Camera main;
        public string name;
        public float farClipPlane = 1000f;

        public Camera(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public static Camera[] allCameras => all.ToArray();
    }

    public class Renderer
    {
        public bool enabled = true;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogStartDistance;
        public static float fogEndDistance;
        public static Color ambientLight;
    }

    public class Texture2D
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Empty in this stub; Unity's Apply uploads the pixels set by SetPixel to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }
}
