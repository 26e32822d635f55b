// Stand-in for UnityEngine.MonoBehaviour (Unity 4 API): the base of the game's scripts, with coroutines and
// print; only the members the game calls.
using System;
using System.Collections;

namespace UnityEngine {

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public Coroutine StartCoroutine(string methodName) {
            object result;
            if (!Messages.TryCall(this, methodName, null, false, out result, false)) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return result is IEnumerator routine ? Coroutines.Start(this, routine) : null;
        }
    }
}
