// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUIStyle, GUISkin, TextAnchor. Nothing is drawn.
// The host clicks a control with GUILayout.Click(label): in the next OnGUI pass the GUILayout.Button with that
// label returns true once, and the GUILayout.Toggle with that label returns its value flipped once; GUILayout.Slide(value) moves
// the next GUILayout.HorizontalSlider to that value. Every other call is a no-op that returns its input.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        private static readonly List<string> s_clicks = new List<string>();
        private static float? s_slide;

        /// <summary>Queues a click on the control with this label, for the host.</summary>
        public static void Click(string label) { s_clicks.Add(label); }

        /// <summary>A click lasts one OnGUI pass: one on a control that is not drawn is lost, as in Unity.</summary>
        internal static void EndPass() { s_clicks.Clear(); }

        public static bool Button(string text) { return s_clicks.Remove(text); }

        public static bool Toggle(bool value, string text) { return s_clicks.Remove(text) ? !value : value; }

        /// <summary>Drags the next slider to this value, for the host.</summary>
        public static void Slide(float value) { s_slide = value; }

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            float result = s_slide.HasValue ? Mathf.Clamp(s_slide.Value, leftValue, rightValue) : value;
            s_slide = null;
            return result;
        }

        public static void Box(string text) { }

        public static void Box(string text, GUIStyle style) { }

        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }
    }
}
