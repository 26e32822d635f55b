// Stand-in for the Unity player loop: the scene's objects, waking (Awake/OnEnable/Start), the frame order,
// deferred destruction and scene loading. Internal; the host drives it through Host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine {

    internal static class Engine {
        internal const float fixedDeltaTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();   // scene objects, creation order
        internal static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int building;
        internal static int frameCount;
        internal static string levelName = "";
        internal static string pendingLevel;
        internal static AsyncOperation pendingLoad;
        static double fixedAccumulator;

        // Components of type T on objects active in the scene (a Behaviour only when enabled); a snapshot.
        internal static IEnumerable<T> Live<T>() where T : Component {
            var list = new List<T>();
            foreach (GameObject go in objects.ToArray()) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t && !(c is Behaviour b && !b.enabled)) list.Add(t);
            }
            return list;
        }

        internal static void Log(string line) {
            Host.log?.Invoke("[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + line);
        }

        internal static void LogException(Exception e) {
            // Unity logs the whole stack trace; this logs one line naming only the throwing
            // method, and for an iterator class such as <Spawn>d__3 it reports Spawn on the
            // enclosing type.
            string at = "";
            var method = new StackTrace(e).GetFrame(0)?.GetMethod();
            if (method != null && method.DeclaringType != null) {
                Type type = method.DeclaringType;
                string name = method.Name;
                if (type.Name.StartsWith("<") && type.DeclaringType != null) {   // an iterator: <Name>d__N.MoveNext
                    name = type.Name.Substring(1, type.Name.IndexOf('>') - 1);
                    type = type.DeclaringType;
                }
                at = " (at " + type.Name + "." + name + ")";
            }
            Log(e.GetType().Name + ": " + e.Message + at);
        }

        // ---- waking and sleeping ----

        static List<GameObject> Subtree(GameObject go) {
            var list = new List<GameObject>();
            void Add(GameObject g) { list.Add(g); foreach (Transform c in g.transform.children) Add(c.gameObject); }
            Add(go);
            return list;
        }

        // Awake (once) and OnEnable for a component of an object active in the scene.
        internal static void Enliven(Component c) {
            if (c.destroyed) return;
            if (!c.awoken) {
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Call(c, "Awake");
            }
            if (!c.live && !c.destroyed && !(c is Behaviour b && !b.enabled) && c.gameObject.activeInHierarchy) {
                c.live = true;
                if (c is MonoBehaviour) Messages.Call(c, "OnEnable");
            }
        }

        // Wakes the active part of go's subtree (not during a build: the build wakes everything when it ends).
        internal static void Wake(GameObject go) {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Enliven(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfField) Wake(child.gameObject);
        }

        internal static void WakeAll() {
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) Enliven(c);
        }

        // go's subtree has left the active scene: OnDisable, and its coroutines stop.
        internal static void Sleep(GameObject go) {
            List<GameObject> all = Subtree(go);
            foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Disable(c);
            Coroutines.StopOn(new HashSet<GameObject>(all));
        }

        static void Disable(Component c) {
            if (!c.live) return;
            c.live = false;
            if (c is MonoBehaviour) Messages.Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b) {
            if (b.enabled) {
                if (building == 0 && b.awoken && b.gameObject.activeInHierarchy) Enliven(b);
            } else {
                Disable(b);
            }
        }

        // ---- the frame ----

        internal static void Frame() {
            frameCount++;
            // Unlike Unity, whose frame times vary, every frame here lasts exactly 0.02 s of
            // Time.real, and game time moves by that times Time.scale. At scale 1 each frame runs
            // one FixedUpdate. At 0.5, dt is 0.01, so the accumulator reaches 0.02 only every
            // second frame. At 2 it runs two.
            float dt = fixedDeltaTime * Time.scale;
            Time.now += dt;
            Time.delta = dt;
            Time.real += fixedDeltaTime;
            CallAll(null);
            fixedAccumulator += dt;
            while (fixedAccumulator >= fixedDeltaTime - 1e-6) {
                fixedAccumulator -= fixedDeltaTime;
                Time.inFixed = true;
                CallAll("FixedUpdate");
                Time.inFixed = false;
                Guard(Physics.Step, fixedDeltaTime);
            }
            Input.NextFrame();
            CallAll("Update");
            Guard(NavMeshAgent.StepAll, dt);
            Guard(Animation.StepAll, dt);
            Guard(Animator.StepAll, dt);
            Guard(AudioSource.StepAll, dt);
            Coroutines.Resume();
            CallAll("LateUpdate");
            DestroyDue();
            if (pendingLevel != null) {
                string name = pendingLevel;
                AsyncOperation op = pendingLoad;
                pendingLevel = null;
                pendingLoad = null;
                LoadScene(name);
                if (op != null) op.done = true;
            }
        }

        static void Guard(Action<float> step, float dt) {
            try { step(dt); } catch (Exception e) { LogException(e); }
        }

        // Calls the named method (or only the pending Starts, for null) on every live script. Start runs in the
        // Starts phase or just before the first Update; FixedUpdate and LateUpdate wait for it.
        internal static void CallAll(string method) {
            foreach (GameObject go in objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (!(c is MonoBehaviour mb) || !mb.live || mb.destroyed || !mb.enabled) continue;
                    if (!mb.started) {
                        if (method != null && method != "Update") continue;
                        mb.started = true;
                        Messages.Call(mb, "Start");
                    }
                    if (method != null && mb.live && !mb.destroyed && mb.enabled) Messages.Call(mb, method);
                }
            }
        }

        // ---- destruction ----

        static void DestroyDue() {
            for (int guard = 0; guard < 100; guard++) {
                var due = pendingDestroys.FindAll(p => p.at <= Time.now + 1e-6);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.at <= Time.now + 1e-6);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) {
                DestroyTree(go);
            } else if (obj is Transform) {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            } else if (obj is Component c) {
                Disable(c);
                if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
                if (c is MonoBehaviour mb) Coroutines.StopOn(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go) {
            List<GameObject> all = Subtree(go);
            foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Disable(c);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c.awoken && c is MonoBehaviour && !c.destroyed) Messages.Call(c, "OnDestroy");
            Coroutines.StopOn(new HashSet<GameObject>(all));
            go.transform.parentField?.children.Remove(go.transform);
            go.transform.parentField = null;
            foreach (GameObject g in all) {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name) {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene named '" + name + "' is registered.");
            Unload();
            levelName = name;
            Time.levelStart = Time.now;
            Build(build);
        }

        // The scene's objects are destroyed (OnDisable, OnDestroy).
        internal static void Unload() {
            for (int guard = 0; guard < 10 && objects.Count > 0; guard++)
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentField is null) DestroyTree(go);
            pendingDestroys.RemoveAll(p => p.obj.destroyed);
        }

        internal static void Build(Action build) {
            building++;
            try { build(); } finally { building--; }
            if (building == 0) WakeAll();
        }
    }
}
