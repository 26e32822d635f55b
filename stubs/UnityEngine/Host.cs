// The host's side of the stand-in engine (not a Unity API): it plays the Unity player and editor, registering
// scenes, prefabs and resources, running frames and feeding input.
using System;
using System.IO;

namespace UnityEngine {

    public static class Host {
        public static Action<string> log = Console.WriteLine;
        public static bool quit;
        public static string dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "gamedata");

        static int seedValue;
        public static int seed { get { return seedValue; } set { seedValue = value; Random.Seed(value); } }

        public static Vector3 mousePosition { get { return Input.mouse; } set { Input.mouse = value; } }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        // Loads now: the scene's objects are destroyed (OnDisable, OnDestroy), the builder runs, then all wake.
        public static void LoadScene(string name) { Engine.LoadScene(name); }

        // Runs build with waking deferred until it returns.
        public static void Build(Action build) { Engine.Build(build); }

        // Takes go's subtree out of the scene: never woken, updated or found, kept across loads.
        public static void MakePrefab(GameObject go) {
            Transform t = go.transform;
            t.parentField?.children.Remove(t);
            t.parentField = null;
            foreach (Transform c in t.GetComponentsInChildren<Transform>(true)) {
                c.gameObject.isPrefab = true;
                Engine.objects.Remove(c.gameObject);
            }
        }

        // Resources.Load(path) returns obj; a GameObject becomes a prefab.
        public static void AddResource(string path, Object obj) {
            if (obj is GameObject go && !go.isPrefab) MakePrefab(go);
            Resources.entries.Add((path, obj));
        }

        public static void Frame() { Engine.Frame(); }

        // The run ends (Application.Quit, quit, the end of input) as Unity quits: the scene's objects are destroyed
        // (OnDisable, OnDestroy), then PlayerPrefs are written.
        public static void End() {
            Engine.Unload();
            PlayerPrefs.Save();
        }

        // Runs the Starts still pending, as Unity has done before an object it just enabled takes input.
        public static void StartPending() { Engine.CallAll(null); }

        public static void Run(float seconds) {
            int frames = (int)Math.Round(seconds / Engine.fixedDeltaTime);
            for (int i = 0; i < frames && !quit; i++) Engine.Frame();
        }

        public static void Press(KeyCode k) { Input.Press(k); }
        public static void Hold(KeyCode k) { Input.Hold(k); }
        public static void Release(KeyCode k) { Input.Release(k); }
        public static void SetAxis(string name, float v) { Input.SetAxis(name, v); }
        public static void PressButton(string name) { Input.PressButton(name); }

        // The mouse goes over go's collider, clicks and leaves.
        public static void Pick(GameObject go) {
            foreach (string m in new[] { "OnMouseEnter", "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnMouseExit" })
                if (go && go.activeInHierarchy) Messages.Send(go, m, null, false, SendMessageOptions.DontRequireReceiver, false);
        }

        // A scene object by path "A/B/C" from a root, inactive ones too.
        public static GameObject FindPath(string path) {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects) {
                if (go.transform.parentField is not null || go.name != parts[0]) continue;
                Transform t = Transform.FindPath(go.transform, parts, 1, true);
                if (t is not null) return t.gameObject;
            }
            return null;
        }
    }
}
