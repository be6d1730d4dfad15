// Stand-in for the Unity engine's Input: it answers what the host pressed for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2,
        Joystick1Button0 = 350
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static float scrollWheel { get; set; }

        /// <summary>Host side: the key is down for the next frame and up on the one after.</summary>
        public static void Press(KeyCode key) { s_down.Add(key); s_held.Add(key); }

        /// <summary>
        /// Unity keeps a pressed key held until it is let go; here every key pressed for a frame is
        /// released at that frame's end, so it reads as up on the next.
        /// </summary>
        internal static void EndFrame()
        {
            s_up.Clear();
            foreach (KeyCode k in s_down) { s_held.Remove(k); s_up.Add(k); }
            s_down.Clear();
            scrollWheel = 0;
        }
        internal static void Reset() { s_down.Clear(); s_held.Clear(); s_up.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
        /// <summary>Unity's key names: "a", "1", "space", "left shift", "enter" ...</summary>
        static KeyCode Key(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n == "enter") return KeyCode.Return;
            if (System.Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
            throw new System.ArgumentException("Input Key named: " + name + " is unknown");
        }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }
        /// <summary>
        /// Only the scroll wheel axis has a value here; Unity also reports input on its other
        /// configured axes.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scrollWheel : 0f; }
    }
}
