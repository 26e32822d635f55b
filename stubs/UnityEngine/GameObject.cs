// Stand-in for UnityEngine.GameObject (Unity 4 API): components, active state, tags, layers, messages and
// the static Find calls; only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    /// <summary>
    /// Only Cube is defined, unlike Unity, whose PrimitiveType also has Sphere, Capsule, Cylinder
    /// and Plane.
    /// </summary>
    public enum PrimitiveType { Cube = 3 }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isPrefab;
        internal string tagField = "Untagged";
        Transform transformField;

        public GameObject(string name) {
            objName = name;
            transformField = new Transform();
            Attach(transformField);
            Engine.objects.Add(this);
        }

        internal void Attach(Component c) {
            c.gameObjectField = this;
            components.Add(c);
        }

        public Transform transform { get { return transformField; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>
        /// Any string is stored, unlike Unity, which rejects a tag that the project does not
        /// define.
        /// </summary>
        public string tag { get { return tagField; } set { tagField = value; } }
        /// <summary>
        /// Any int is kept, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfField; } }

        // Active in the scene: this object and all its parents are active and it is not part of a prefab.
        public bool activeInHierarchy { get { return !isPrefab && !destroyed && ActiveChain; } }

        internal bool ActiveChain {
            get {
                for (Transform t = transformField; t is not null; t = t.parentField)
                    if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            bool after = activeInHierarchy;
            if (before == after) return;
            if (after) Engine.Wake(this); else Engine.Sleep(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type) {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.requiredComponent.IsAbstract && FindComponent(rc.requiredComponent) is null) AddComponent(rc.requiredComponent);
            var c = (Component)Activator.CreateInstance(type, true);
            Object.FillSerialized(c, 0);
            Attach(c);
            if (Engine.building == 0 && activeInHierarchy) Engine.Enliven(c);
            return c;
        }

        internal Component FindComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)FindComponent(typeof(T)); }

        public T GetComponentInChildren<T>() where T : Component {
            var list = new List<T>();
            Collect(this, list, false, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
            var list = new List<T>();
            Collect(this, list, includeInactive, false);
            return list.ToArray();
        }

        internal static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly) where T : Component {
            if (!includeInactive && !go.ActiveChain) return;
            foreach (Component c in go.components) {
                if (c is T t) { list.Add(t); if (firstOnly) return; }
            }
            foreach (Transform child in go.transform.children) {
                Collect(child.gameObject, list, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public void SendMessage(string methodName) {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false);
        }

        public void SendMessage(string methodName, object value) {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            Messages.Send(this, methodName, value, true, options, false);
        }

        /// <summary>
        /// The cube gets a BoxCollider and a plain Renderer but no MeshFilter, unlike Unity, which
        /// adds a MeshFilter with the shape's mesh and a MeshRenderer.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) {
            var go = new GameObject(type.ToString());
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            go.AddComponent<Renderer>().material = new Material("Default-Diffuse");
            return go;
        }

        public static GameObject Find(string name) {
            if (name == null) return null;
            bool anchored = name.StartsWith("/");
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects) {
                if (go.name != path[0] || !go.activeInHierarchy) continue;
                if (anchored && go.transform.parentField is not null) continue;
                Transform t = Transform.FindPath(go.transform, path, 1, false);
                if (t is not null) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives null here and an empty array in FindGameObjectsWithTag, unlike
        /// Unity, which throws for a tag the project does not define.
        /// </summary>
        public static GameObject FindWithTag(string tag) {
            foreach (GameObject go in Engine.objects) if (go.tagField == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.objects) if (go.tagField == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
