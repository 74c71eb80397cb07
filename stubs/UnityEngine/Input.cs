// Stand-in for Unity's Input: keys, mouse buttons, mouse movement and position, and the buttons and
// axes of the project's input map (ProjectSettings/InputManager.txt). The host sets the state with
// Press, Release and MoveMouse; the loop clears the one-frame parts at the end of each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Vector2 mouseDelta;
        static float wheel;
        static Dictionary<string, KeyCode[]> buttons;
        static Dictionary<string, (KeyCode[] pos, KeyCode[] neg, string mouse, float scale)> axes;

        /// <summary>
        /// Settable here and moved by MoveMouse, while Unity's mousePosition is read-only and
        /// follows the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; } = new Vector3(640, 360, 0);

        // ---- host side ----
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void MoveMouse(float dx, float dy, float scroll = 0f)
        {
            mouseDelta = new Vector2(dx, dy); wheel = scroll;
            mousePosition += new Vector3(dx, dy, 0);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDelta = Vector2.zero; wheel = 0; }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = new Vector3(640, 360, 0); }

        // ---- keys ----
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return held.Contains(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return down.Contains(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return up.Contains(KeyFromName(name)); }
        public static bool GetMouseButton(int b) { return held.Contains(KeyCode.Mouse0 + b); }

        /// <summary>Unity's key names ("a", "space", "left shift", "mouse 0", "f1") as KeyCodes.</summary>
        public static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
            if (n.StartsWith("left ")) n = "left" + n.Substring(5);
            else if (n.StartsWith("right ")) n = "right" + n.Substring(6);
            if (n == "enter" || n == "return") return KeyCode.Return;
            if (n == "ctrl") n = "leftcontrol";
            n = n.Replace("ctrl", "control");
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                if (k.ToString().ToLowerInvariant() == n.Replace(" ", "")) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- the input map ----
        static void LoadMap()
        {
            if (buttons != null) return;
            buttons = new Dictionary<string, KeyCode[]>();
            axes = new Dictionary<string, (KeyCode[], KeyCode[], string, float)>();
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.txt");
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] p = line.Split('=');
                string name = p[0].Trim();
                string[] keys = p[1].Split(';');
                Func<string, KeyCode[]> parse = s => s.Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray();
                if (keys[0].Trim().StartsWith("mouse"))
                {
                    string[] m = keys[0].Trim().Split(' ');
                    axes[name] = (new KeyCode[0], new KeyCode[0], m[1], float.Parse(m[2], System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (keys.Length > 1) axes[name] = (parse(keys[0]), parse(keys[1]), null, 1f);
                else buttons[name] = parse(keys[0]);
            }
        }
        static KeyCode[] Button(string name)
        {
            LoadMap();
            if (buttons.TryGetValue(name, out KeyCode[] keys)) return keys;
            if (axes.TryGetValue(name, out var axis) && axis.mouse == null) return axis.pos;
            throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }
        public static bool GetButton(string name) { return Button(name).Any(held.Contains); }
        public static bool GetButtonDown(string name) { return Button(name).Any(down.Contains); }
        public static bool GetButtonUp(string name) { return Button(name).Any(up.Contains); }
        public static float GetAxisRaw(string name)
        {
            LoadMap();
            if (!axes.TryGetValue(name, out var a)) throw new ArgumentException("Input Axis " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            if (a.mouse == "x") return mouseDelta.x * a.scale;
            if (a.mouse == "y") return mouseDelta.y * a.scale;
            if (a.mouse == "wheel") return wheel * a.scale;
            return (a.pos.Any(held.Contains) ? 1f : 0f) - (a.neg.Any(held.Contains) ? 1f : 0f);
        }
        /// <summary>
        /// Returns the raw value with no sensitivity or gravity smoothing, so keyboard axes jump
        /// straight between -1, 0 and 1, unlike Unity, which eases them.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
