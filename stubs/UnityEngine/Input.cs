// Stand-in for Unity's Input and KeyCode (UnityEngine): keyboard, mouse, virtual button and axis state that the host sets.
//
// Host setters (a change shows in the frame that runs next: Time.frameCount + 1):
//   Input.SetKey(KeyCode, bool)          hold or release a key (GetKey/GetKeyDown/GetKeyUp, anyKey)
//   Input.SetMouseButton(int, bool)      hold or release mouse button 0-6 (same as KeyCode.Mouse0 + n)
//   Input.SetButton(string, bool)        hold or release a virtual button ("Primary", "Secondary",
//                                        "Tertiary", "Confirm", "Cancel", ...)
//   Input.SetAxis(string, float)         hold an axis at a value ("Horizontal", "Vertical", ...)
//   Input.SetMousePosition(Vector3)      move the mouse (screen pixels, (0,0) bottom-left); the move
//                                        shows as "Mouse X"/"Mouse Y" (0.1 per pixel) for one frame
//   Input.SetScroll(float)               one frame of scroll: mouseScrollDelta.y and "Mouse ScrollWheel"
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Held state, and the frame in which each last went down or up.
        private static readonly HashSet<string> s_held = new HashSet<string>();
        private static readonly Dictionary<string, int> s_downFrame = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> s_upFrame = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static int s_lastDownFrame = -1;
        private static Vector3 s_mousePosition;
        private static Vector2 s_mouseDelta;
        private static int s_mouseDeltaFrame = -1;
        private static float s_scroll;
        private static int s_scrollFrame = -1;

        private static int NextFrame { get { return Time.frameCount + 1; } }

        private static void Set(string id, bool down)
        {
            if (down == s_held.Contains(id)) {
                return;
            }
            if (down) {
                s_held.Add(id);
                s_downFrame[id] = NextFrame;
                s_lastDownFrame = NextFrame;
            } else {
                s_held.Remove(id);
                s_upFrame[id] = NextFrame;
            }
        }

        private static bool WentAt(Dictionary<string, int> frames, string id)
        {
            int frame;
            return frames.TryGetValue(id, out frame) && frame == Time.frameCount;
        }

        private static string Key(KeyCode key) { return "k:" + (int)key; }
        private static string Button(string name) { return "b:" + name; }

        // --- Host ---

        public static void SetKey(KeyCode key, bool down) { Set(Key(key), down); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetButton(string buttonName, bool down) { Set(Button(buttonName), down); }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        public static void SetMousePosition(Vector3 position)
        {
            if (s_mouseDeltaFrame != NextFrame) {
                s_mouseDelta = Vector2.zero;
                s_mouseDeltaFrame = NextFrame;
            }
            s_mouseDelta += new Vector2(position.x - s_mousePosition.x, position.y - s_mousePosition.y);
            // Unity's mouse position has no depth: z is always 0.
            s_mousePosition = new Vector3(position.x, position.y, 0f);
        }

        public static void SetScroll(float delta)
        {
            s_scroll = s_scrollFrame == NextFrame ? s_scroll + delta : delta;
            s_scrollFrame = NextFrame;
        }

        /// <summary>Releases everything and forgets past changes (for EngineLoop.Reset).</summary>
        internal static void Reset()
        {
            s_held.Clear();
            s_downFrame.Clear();
            s_upFrame.Clear();
            s_axes.Clear();
            s_lastDownFrame = s_mouseDeltaFrame = s_scrollFrame = -1;
            s_mousePosition = Vector3.zero;
        }

        // --- Game ---

        public static bool GetKey(KeyCode key) { return s_held.Contains(Key(key)); }
        public static bool GetKeyDown(KeyCode key) { return WentAt(s_downFrame, Key(key)); }
        public static bool GetKeyUp(KeyCode key) { return WentAt(s_upFrame, Key(key)); }

        public static bool GetButton(string buttonName) { return s_held.Contains(Button(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return WentAt(s_downFrame, Button(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return WentAt(s_upFrame, Button(buttonName)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            bool moved = s_mouseDeltaFrame == Time.frameCount;
            switch (axisName) {
                case "Mouse X": return moved ? s_mouseDelta.x * 0.1f : 0f;
                case "Mouse Y": return moved ? s_mouseDelta.y * 0.1f : 0f;
                case "Mouse ScrollWheel": return mouseScrollDelta.y;
            }
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, s_scrollFrame == Time.frameCount ? s_scroll : 0f); }
        }

        /// <summary>A key, mouse button or virtual button is held.</summary>
        public static bool anyKey { get { return s_held.Count > 0; } }

        /// <summary>A key, mouse button or virtual button went down this frame.</summary>
        public static bool anyKeyDown { get { return s_lastDownFrame == Time.frameCount; } }
    }

    // Unity's key codes (values as in Unity).
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
