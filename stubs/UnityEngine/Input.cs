// Stands in for Unity's Input and its input manager: keys, buttons, axes, mouse buttons and touches that the host holds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum KeyCode {
        Return = 13, Escape = 27, Space = 32, M = 109,
        KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323
    }

    public enum TouchPhase { Began, Stationary, Ended }

    public struct Touch {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The host holds keys by their KeyCode name ("UpArrow", "Space", "Mouse0") or buttons by name
    /// ("Submit1"); a frame's Down and Up compare what is held with the previous frame.
    /// </summary>
    public static class Input {
        static readonly HashSet<string> holding = new HashSet<string>();
        static HashSet<string> current = new HashSet<string>();
        static HashSet<string> previous = new HashSet<string>();
        static Touch[] touchList = new Touch[0];

        /// <summary>The input manager: an axis's positive key comes first.</summary>
        static readonly Dictionary<string, string[]> buttons = new Dictionary<string, string[]> {
            ["Horizontal1"] = new[] { "RightArrow", "LeftArrow" },
            ["Vertical1"] = new[] { "UpArrow", "DownArrow" },
            ["Submit1"] = new[] { "Return" },
            ["Cancel1"] = new[] { "Escape" },
        };

        public static void Hold(string name) => holding.Add(name);
        public static void Release(string name) => holding.Remove(name);
        /// <summary>What touches and touchCount answer until changed.</summary>
        public static void SetTouches(params Touch[] touches) => touchList = (Touch[])touches.Clone();

        internal static void NewFrame() {
            previous = current;
            current = new HashSet<string>(holding);
        }

        internal static void Clear() {
            holding.Clear();
            current = new HashSet<string>();
            previous = new HashSet<string>();
            touchList = new Touch[0];
        }

        static bool Button(HashSet<string> held, string name) =>
            held.Contains(name) || buttons.TryGetValue(name, out string[] keys) && keys.Any(held.Contains);

        /// <summary>-1, 0 or 1.</summary>
        public static float GetAxis(string axisName) {
            if (!buttons.TryGetValue(axisName, out string[] keys) || keys.Length < 2) return 0f;
            return (current.Contains(keys[0]) ? 1f : 0f) - (current.Contains(keys[1]) ? 1f : 0f);
        }

        /// <summary>An axis name works as a button, held while any of its keys is.</summary>
        public static bool GetButtonDown(string buttonName) => Button(current, buttonName) && !Button(previous, buttonName);
        public static bool GetButtonUp(string buttonName) => !Button(current, buttonName) && Button(previous, buttonName);

        public static bool GetKeyDown(KeyCode key) => current.Contains(key.ToString()) && !previous.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => !current.Contains(key.ToString()) && previous.Contains(key.ToString());

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static bool anyKey => current.Count > 0;
        public static bool anyKeyDown => current.Any(name => !previous.Contains(name));

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
    }
}
