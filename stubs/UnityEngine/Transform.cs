// Stand-in for UnityEngine.Transform (Unity 4 API): the parent/child hierarchy and local/world position,
// rotation and scale; only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Transform : Component, IEnumerable {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPositionField = new Vector3(0f, 0f, 0f);
        [NonSerialized] internal Quaternion localRotationField = Quaternion.identity;
        [NonSerialized] internal Vector3 localScaleField = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 position {
            get { return parentField is null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField is null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parentField is null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Per-axis product down the chain, ignoring rotation; Unity takes it from the world
        /// matrix, so under a rotated, unevenly scaled parent the two differ.
        /// </summary>
        public Vector3 lossyScale {
            get { return parentField is null ? localScaleField : Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
        public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }
        public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

        public Transform parent {
            get { return parentField; }
            set {
                if (ReferenceEquals(value, parentField)) return;
                for (Transform p = value; p is not null; p = p.parentField) if (p == this) return;
                GameObject go = gameObject;
                bool wasActive = go.activeInHierarchy;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                parentField?.children.Remove(this);
                parentField = value;
                value?.children.Add(this);
                position = pos;
                rotation = rot;
                localScaleField = value is null ? scale : Divide(scale, value.lossyScale);
                bool isActive = go.activeInHierarchy;
                if (isActive && !wasActive) Engine.Wake(go);
                else if (wasActive && !isActive) Engine.Sleep(go);
            }
        }

        public Transform root {
            get {
                Transform t = this;
                while (t.parentField is not null) t = t.parentField;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public Transform Find(string name) { return FindPath(this, name.Split('/'), 0, true); }

        public Transform FindChild(string name) { return Find(name); }

        // Follows path[i..] down from t through children of those names (first match that completes the path).
        internal static Transform FindPath(Transform t, string[] path, int i, bool includeInactive) {
            if (i == path.Length) return t;
            foreach (Transform c in t.children) {
                if (c.gameObject.name != path[i] || !(includeInactive || c.gameObject.activeSelfField)) continue;
                Transform found = FindPath(c, path, i + 1, includeInactive);
                if (found is not null) return found;
            }
            return null;
        }

        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }

        public void Rotate(Vector3 axis, float angle) {
            localRotationField = Normalize(localRotationField * Quaternion.AngleAxis(angle, axis));
        }

        public void LookAt(Vector3 worldPosition) {
            Vector3 dir = worldPosition - position;
            if (dir.magnitude < 1e-6f) return;
            rotation = Quaternion.LookRotation(dir);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Vector3 TransformPoint(Vector3 position) {
            Vector3 p = localPositionField + localRotationField * Scale(localScaleField, position);
            return parentField is null ? p : parentField.TransformPoint(p);
        }

        /// <summary>
        /// Public in Unity; internal here, so only code in this assembly can call it.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 position) {
            Vector3 p = parentField is null ? position : parentField.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(localRotationField) * (p - localPositionField), localScaleField);
        }

        // ---- plain helpers ----

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        static Vector3 Divide(Vector3 a, Vector3 b) {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        static Quaternion Normalize(Quaternion q) {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n == 0f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }
}
