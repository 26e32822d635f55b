// Stand-in for UnityEngine.Object (Unity 4 API): name, destroyed-as-null comparisons, deferred Destroy and
// Instantiate as a deep clone that copies fields the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

    public class Object {
        [NonSerialized] internal string objName;
        [NonSerialized] internal bool destroyed;

        public string name {
            get { return this is Component c && c.gameObject is not null ? c.gameObject.name : objName; }
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objName = value; }
        }

        static bool Dead(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object x, Object y) {
            bool xn = Dead(x), yn = Dead(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !Dead(exists); }

        public override bool Equals(object other) {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if (Dead(obj)) return;
            Engine.pendingDestroys.Add((obj, Time.now + Math.Max(0f, t)));
        }

        public static Object Instantiate(Object original) { return Clone(original, false, default, default); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Clone(original, true, position, rotation);
        }

        // ---- cloning ----

        static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation) {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null) {
                Object copy = (Object)CreateInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            Engine.building++;
            GameObject root;
            try {
                root = CloneTree(src, null, map);
                root.name = src.name + "(Clone)";
                Transform t = root.transform;
                t.localPositionField = placed ? position : src.transform.position;
                t.localRotationField = placed ? rotation : src.transform.rotation;
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && c is not Transform) { CopyFields(c, pair.Value, map, 0); FillSerialized(pair.Value, 0); }
            } finally {
                Engine.building--;
            }
            if (Engine.building == 0) Engine.Wake(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map) {
            var go = new GameObject(src.name);
            map[src] = go;
            go.tagField = src.tagField;
            go.layer = src.layer;
            go.activeSelfField = src.activeSelfField;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPositionField = st.localPositionField;
            t.localRotationField = st.localRotationField;
            t.localScaleField = st.localScaleField;
            if (parent is not null) { t.parentField = parent; parent.children.Add(t); }
            foreach (Component c in src.components) {
                if (c is Transform) continue;
                var copy = (Component)CreateInstance(c.GetType());
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        static object CreateInstance(Type type) {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        static readonly Assembly stubs = typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
            for (Type t = src.GetType(); t is not null && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || !Copyable(f.FieldType)) continue;
                    if (t.Assembly != stubs && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        // Unity's serializer never leaves a serialized field of a game script null: strings become "", arrays
        // and lists empty, [Serializable] classes new instances (also inside arrays and lists), to depth 7.
        internal static void FillSerialized(object o, int depth) {
            if (depth > 7) return;
            for (Type t = o.GetType(); t != typeof(object) && t.Assembly != stubs; t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!Copyable(f.FieldType)) continue;
                    object v = f.GetValue(o);
                    if (v == null) {
                        v = NewValue(f.FieldType);
                        if (v == null) continue;
                        f.SetValue(o, v);
                    }
                    if (v is IList list && !(v is Array a && a.GetType().GetElementType().IsValueType)) {
                        Type element = v is Array ? v.GetType().GetElementType() : v.GetType().GetGenericArguments()[0];
                        for (int i = 0; i < list.Count; i++) {
                            if (list[i] == null) list[i] = NewValue(element);
                            if (IsPlainClass(element) && list[i] != null) FillSerialized(list[i], depth + 1);
                        }
                    } else if (IsPlainClass(f.FieldType)) {
                        FillSerialized(v, depth + 1);
                    }
                }
            }
        }

        static bool IsPlainClass(Type t) {
            return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(IList).IsAssignableFrom(t);
        }

        static object NewValue(Type t) {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(t)) return Activator.CreateInstance(t);
            if (IsPlainClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return null;
        }

        static bool Copyable(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            if ((t.Namespace ?? "").StartsWith("System") || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth) {
            if (v is null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (depth > 10) return null;
            if (v is Array a) {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            object obj = CreateInstance(v.GetType());
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }
    }
}
