// Stand-in for UnityEngine.Input (Unity 4 API): keys, axes, buttons and the mouse as the host sets them.
using System.Collections.Generic;

namespace UnityEngine {

    public static class Input {
        static readonly HashSet<KeyCode> physical = new HashSet<KeyCode>();   // as the host holds them now
        static readonly List<KeyCode> once = new List<KeyCode>();            // pressed for one frame
        static HashSet<KeyCode> current = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> buttonsPending = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        internal static Vector3 mouse = new Vector3(0f, 0f, 0f);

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
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
    }
}
