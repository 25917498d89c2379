/*
 * Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin,
 * GUIUtility, Texture2D), not the engine's renderer: each call is recorded as a line of text
 * so that the host can print what a pass drew, and each control answers the input that the
 * host queued for the pass: a click on a button, toggle or grid cell by its text, text typed into
 * the n-th text field of a window, the n-th slider of a window set to a value (clamped to its
 * range), or a window dragged through GUI.DragWindow. Windows are matched by title or by "#id".
 * While GUI.enabled is false, controls ignore input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// GUILayout controls ask GUI.Take for input queued for the open window, which matches it by
    /// title or "#id" and removes what it hands over, then record a line. GUI.Window saves and
    /// restores the outer window and indent so windows can nest, writes its header line after the
    /// body has run so that a drag shows up in the printed rect, and numbers text fields and
    /// sliders per window from one.
    /// </summary>
    public enum TextAnchor { MiddleLeft, MiddleCenter }
    public enum FontStyle { Bold }

    public class Texture : Object { }

    /// <summary>
    /// whiteTexture is only a named object with no pixels, whereas the engine's is a small white
    /// texture.
    /// </summary>
    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" };
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public bool wordWrap;

        public GUIStyle() { }

        /// <summary>
        /// Copies only alignment, text colour, font size, font style and word wrap; the engine's
        /// copy constructor copies every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { normal = { textColor = Color.white } };
    }

    public class GUILayoutOption { }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            float radians = angle * Mathf.Deg2Rad, cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            var rotation = new Matrix4x4
            {
                m00 = cos, m01 = -sin, m03 = pivot.x - cos * pivot.x + sin * pivot.y,
                m10 = sin, m11 = cos, m13 = pivot.y - sin * pivot.x - cos * pivot.y,
            };
            GUI.matrix = rotation * GUI.matrix;
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static bool enabled = true;
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>What the last pass drew, a line a call, indented inside windows and areas.</summary>
        internal static readonly List<string> Drawn = new List<string>();
        /// <summary>Input that no control took in the passes since the host last read it.</summary>
        internal static readonly List<string> Unused = new List<string>();

        private class Queued
        {
            public string Kind, Window, Text, Said;
            public int Index;
            public float X, Y;
        }

        private class OpenWindow
        {
            public int Id, Fields, Sliders;
            public string Title;
            public Rect Rect;
        }

        private static readonly List<Queued> Queue = new List<Queued>();
        private static OpenWindow _window;
        private static string _indent = "";

        internal static void Click(string window, string text) =>
            Queue.Add(new Queued { Kind = "click", Window = window, Text = text, Said = $"click {window} / {text}" });
        internal static void Type(string window, int n, string text) =>
            Queue.Add(new Queued { Kind = "type", Window = window, Index = n, Text = text, Said = $"type {window} / {n} {text}" });
        internal static void Slide(string window, int n, float value) =>
            Queue.Add(new Queued { Kind = "slide", Window = window, Index = n, X = value, Said = $"slide {window} / {n} {value}" });
        internal static void Drag(string window, float dx, float dy) =>
            Queue.Add(new Queued { Kind = "drag", Window = window, X = dx, Y = dy, Said = $"drag {window} / {dx} {dy}" });

        /// <summary>Each pass starts with a clear record and the GUI state at its defaults.</summary>
        internal static void BeginPass()
        {
            Drawn.Clear();
            _indent = "";
            _window = null;
            enabled = true;
            color = Color.white;
            matrix = Matrix4x4.identity;
        }

        internal static void EndPass()
        {
            Unused.AddRange(Queue.Select(q => q.Said));
            Queue.Clear();
        }

        internal static void Reset()
        {
            Queue.Clear();
            Unused.Clear();
            BeginPass();
        }

        internal static void Record(string line) => Drawn.Add(_indent + line + (enabled ? "" : " (disabled)"));

        private static Queued Take(string kind, Func<Queued, bool> fits)
        {
            if (!enabled || _window == null) return null;
            Queued input = Queue.FirstOrDefault(q => q.Kind == kind
                && (q.Window == _window.Title || q.Window == "#" + _window.Id) && fits(q));
            Queue.Remove(input);
            return input;
        }

        internal static bool Clicked(string text) => Take("click", q => q.Text.Trim() == text.Trim()) != null;
        internal static string Typed(int n) => Take("type", q => q.Index == n)?.Text;
        internal static float? Slid(int n) => Take("slide", q => q.Index == n)?.X;

        internal static Rect Window(int id, Rect rect, WindowFunction func, string title)
        {
            OpenWindow outer = _window;
            string indent = _indent;
            _window = new OpenWindow { Id = id, Title = title, Rect = rect };
            int header = Drawn.Count;
            Drawn.Add("");
            _indent += "  ";
            func(id);
            _indent = indent;
            Drawn[header] = $"{indent}window {id} \"{title}\" {_window.Rect}";
            Rect result = _window.Rect;
            _window = outer;
            return result;
        }

        internal static void Area(Rect rect, bool begin)
        {
            if (begin) Record($"area {rect}");
            _indent = begin ? _indent + "  " : _indent.Substring(2);
        }

        internal static int NextField() => ++_window.Fields;
        internal static int NextSlider() => ++_window.Sliders;

        /// <summary>The whole window moves by the queued drag.</summary>
        public static void DragWindow(Rect position)
        {
            Queued drag = Take("drag", q => true);
            if (drag == null) return;
            _window.Rect.x += drag.X;
            _window.Rect.y += drag.Y;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            float rotation = Mathf.Atan2(matrix.m10, matrix.m00) * Mathf.Rad2Deg;
            Record(string.Format(CultureInfo.InvariantCulture, "texture {0} {1} {2} rotation {3:0.#}", image.name, position, color, rotation));
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The width is ignored and the option carries nothing, whereas in the engine it fixes the
        /// control's width.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static void BeginArea(Rect screenRect) => GUI.Area(screenRect, true);
        public static void EndArea() => GUI.Area(default, false);
        /// <summary>
        /// Horizontal and vertical groups and Space have empty bodies in this stub, so nothing is
        /// arranged or spaced, while the engine lays out the controls inside them.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) =>
            GUI.Window(id, screenRect, func, text);

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record($"label \"{text}\"");
        /// <summary>
        /// The style is ignored and the label is recorded like a plain one.
        /// </summary>
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Label(text);

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = GUI.Clicked(text);
            GUI.Record($"button \"{text}\"");
            return clicked;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GUI.Clicked(text)) value = !value;
            GUI.Record($"toggle [{(value ? "x" : " ")}] \"{text}\"");
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            int n = GUI.NextField();
            text = GUI.Typed(n) ?? text;
            GUI.Record($"field {n} \"{text}\"");
            return text;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            int n = GUI.NextSlider();
            float? slid = GUI.Slid(n);
            if (slid.HasValue) value = Mathf.Clamp(slid.Value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
            GUI.Record(string.Format(CultureInfo.InvariantCulture, "slider {0} {1:0.00} ({2:0.##} to {3:0.##})", n, value, leftValue, rightValue));
            return value;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUI.Clicked(texts[i])) selected = i;
            }
            GUI.Record("grid " + string.Join(" ", texts.Select((t, i) => i == selected ? $"[{t}]" : $"\"{t}\"")));
            return selected;
        }
    }
}
