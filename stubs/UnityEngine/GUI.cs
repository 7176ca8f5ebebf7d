// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin). No
// pixels and no layout: each control drawn is recorded in EngineHost.Drawn with its kind,
// caption and value, and takes the clicks and slider values EngineHost queued for the pass.
// Toggles and sliders carry no caption of their own here: they are known by the label drawn
// just before them.
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter,
        MiddleRight
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public RectOffset margin = new RectOffset(0, 0, 0, 0);

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = Copy(other.normal);
            onNormal = Copy(other.onNormal);
            hover = Copy(other.hover);
            active = Copy(other.active);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            padding = other.padding;
            margin = other.margin;
        }

        private static GUIStyleState Copy(GUIStyleState state)
        {
            return new GUIStyleState { background = state.background, textColor = state.textColor };
        }
    }

    public class GUISkin
    {
        public GUIStyle window = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("Box", text, null, style);
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Record("Window", text, null, style);
            // Returns the rect as given, whereas Unity's GUI.Window returns it moved by any drag.
            func(id);
            return clientRect;
        }

        /// <summary>
        /// Does nothing here. In Unity it makes that area drag the window.
        /// </summary>
        public static void DragWindow(Rect position)
        {
        }

        internal static void Record(string kind, string caption, object value, GUIStyle style)
        {
            EngineHost.Drawn.Add(new DrawnControl { Kind = kind, Caption = caption, Value = value, Style = style });
        }

        /// <summary>
        /// Takes the click queued for this caption, if any.
        /// </summary>
        internal static bool TakeClick(string caption)
        {
            return EngineHost.QueuedClicks.Remove(caption);
        }

        internal static string LastLabel()
        {
            return EngineHost.Drawn.LastOrDefault(c => c.Kind == "Label")?.Caption;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("Label", text, null, style);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("Button", text, null, style);
            return GUI.TakeClick(text);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            string caption = GUI.LastLabel();
            bool result = GUI.TakeClick(caption) ? !value : value;
            GUI.Record("Toggle", caption, result, style);
            return result;
        }

        /// <summary>
        /// Returns the queued value, or else its own, clamped to the slider's range.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            string caption = GUI.LastLabel();
            if (caption != null && EngineHost.QueuedSliders.TryGetValue(caption, out float queued))
            {
                EngineHost.QueuedSliders.Remove(caption);
                value = queued;
            }
            float result = Mathf.Clamp(value, leftValue, rightValue);
            GUI.Record("Slider", caption, result, null);
            return result;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            // Returns the position unchanged, whereas Unity returns it as the user scrolled.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void BeginVertical(GUIStyle style)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption();
        }
    }
}
