// Stand-in for UnityEngine.Input (Unity 4 API): keys, axes, buttons and the mouse as the host sets them, and
// the Input Manager's default virtual buttons and axes that the game reads, on their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public static class Input {
        static readonly HashSet<KeyCode> physical = new HashSet<KeyCode>();   // as the host holds them now
        static readonly List<KeyCode> once = new List<KeyCode>();            // pressed for one frame
        static HashSet<KeyCode> current = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> buttonsPending = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        internal static Vector3 mouse = new Vector3(0f, 0f, 0f);
        // Each virtual button's negative keys, then its positive keys.
        static readonly Dictionary<string, KeyCode[][]> virtualKeys = new Dictionary<string, KeyCode[][]> {
            { "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
            { "Vertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
        };

        internal static void Press(KeyCode k) { if (physical.Add(k)) once.Add(k); }
        internal static void Hold(KeyCode k) { physical.Add(k); }
        internal static void Release(KeyCode k) { physical.Remove(k); }
        internal static void SetAxis(string name, float v) { axes[name] = v; }
        internal static void PressButton(string name) { buttonsPending.Add(name); }

        // The input of this frame becomes current: keys pressed once are released for the next frame.
        internal static void NextFrame() {
            var now = new HashSet<KeyCode>(physical);
            down = new HashSet<KeyCode>(now);
            down.ExceptWith(current);
            up = new HashSet<KeyCode>(current);
            up.ExceptWith(now);
            current = now;
            foreach (KeyCode k in once) physical.Remove(k);
            once.Clear();
            buttonsUp = buttonsDown;
            buttonsDown = buttonsPending;
            buttonsPending = new HashSet<string>();
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool anyKeyDown { get { return down.Count > 0 || buttonsDown.Count > 0; } }
        public static bool GetKey(KeyCode key) { return current.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName) || Side(buttonName, down, 0) + Side(buttonName, down, 1) > 0; }
        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName) || Side(buttonName, up, 0) + Side(buttonName, up, 1) > 0; }

        // A set value, else -1, 0 or 1 from the keys held; the frame its key comes up the axis is still on that
        // side (Unity's gravity takes it back to 0 over the next frames).
        public static float GetAxis(string axisName) {
            if (axes.TryGetValue(axisName, out float v) && v != 0f) return v;
            float held = Side(axisName, current, 1) - Side(axisName, current, 0);
            return held != 0f ? held : Side(axisName, up, 1) - Side(axisName, up, 0);
        }

        // 1 when a key of that side (0 negative, 1 positive) of the virtual button is in keys.
        static float Side(string name, HashSet<KeyCode> keys, int side) {
            return virtualKeys.TryGetValue(name, out KeyCode[][] k) && Array.Exists(k[side], keys.Contains) ? 1f : 0f;
        }
    }
}
