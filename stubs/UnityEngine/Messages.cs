// Stand-in for Unity's message dispatch (SendMessage, BroadcastMessage and the engine's calls to Awake,
// Update, OnTriggerEnter ...): methods found by name through reflection, with a cache.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    internal static class Messages {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name with 0 or 1 parameter, public or not, most derived first; the engine's own base
        // classes are not searched.
        static MethodInfo[] Lookup(Type type, string name) {
            if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            }
            found = list.ToArray();
            cache[(type, name)] = found;
            return found;
        }

        // A 1-parameter method that takes the value (an int reaches an enum), else a 0-parameter one.
        static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg, out object[] args) {
            if (hasArg) {
                foreach (MethodInfo m in methods) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type p = ps[0].ParameterType;
                    if (arg == null ? (!p.IsValueType || Nullable.GetUnderlyingType(p) != null) : p.IsInstanceOfType(arg)) {
                        args = new object[] { arg };
                        return m;
                    }
                    if (p.IsEnum && arg is int i) {
                        args = new object[] { Enum.ToObject(p, i) };
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in methods) {
                if (m.GetParameters().Length == 0) { args = null; return m; }
            }
            args = null;
            return null;
        }

        // Calls the named method on c if it has one; an exception is logged as Unity does. A returned
        // IEnumerator is run as a coroutine when runCoroutine is set.
        internal static bool TryCall(Component c, string name, object arg, bool hasArg, out object result, bool runCoroutine) {
            result = null;
            MethodInfo m = Pick(Lookup(c.GetType(), name), arg, hasArg, out object[] args);
            if (m == null) return false;
            try {
                result = m.Invoke(c, args);
            } catch (TargetInvocationException e) {
                Engine.LogException(e.InnerException ?? e);
                return true;
            }
            if (runCoroutine && result is IEnumerator routine && c is MonoBehaviour mb) Coroutines.Start(mb, routine);
            return true;
        }

        internal static bool Call(Component c, string name) {
            return TryCall(c, name, null, false, out _, true);
        }

        internal static void Send(GameObject go, string name, object value, bool hasArg, SendMessageOptions options, bool broadcast) {
            int received = 0;
            if (go && go.activeInHierarchy) SendTo(go, name, value, hasArg, broadcast, ref received);
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + name + " has no receiver!");
        }

        static void SendTo(GameObject go, string name, object value, bool hasArg, bool broadcast, ref int received) {
            foreach (Component c in go.components.ToArray()) {
                if (c is MonoBehaviour && !c.destroyed && TryCall(c, name, value, hasArg, out _, true)) received++;
            }
            if (!broadcast) return;
            foreach (Transform child in go.transform.children.ToArray()) {
                if (child.gameObject.activeInHierarchy) SendTo(child.gameObject, name, value, hasArg, true, ref received);
            }
        }
    }
}
