// Stand-in for UnityEngine.Resources (Unity 4 API): what the host registered under a path
// (Host.AddResource), plus FindObjectsOfTypeAll over the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public static class Resources {
        internal static readonly List<(string path, Object obj)> entries = new List<(string, Object)>();

        public static Object Load(string path) {
            foreach (var e in entries)
                if (string.Equals(e.path, path, StringComparison.OrdinalIgnoreCase)) return e.obj;
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            string prefix = path.Trim('/') + "/";
            var list = new List<Object>();
            foreach (var e in entries)
                if ((prefix == "/" || e.path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) && systemTypeInstance.IsInstanceOfType(e.obj))
                    list.Add(e.obj);
            return list.ToArray();
        }

        // Every scene object (GameObject or component) of that type, inactive ones too.
        public static Object[] FindObjectsOfTypeAll(Type type) {
            var list = new List<Object>();
            foreach (GameObject go in Engine.objects) {
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
