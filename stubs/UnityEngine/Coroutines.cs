// Stand-in for Unity's coroutine scheduler and its yield instructions (Coroutine, WaitForSeconds,
// AsyncOperation): null waits a frame, WaitForSeconds waits in scaled time, a Coroutine waits for its end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's AsyncOperation exposes isDone and progress; this stub has neither, only an internal
    /// flag that the scheduler waits on.
    /// </summary>
    public class AsyncOperation : YieldInstruction {
        internal bool done;
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitFor;     // null (next frame), Coroutine, AsyncOperation
        internal double resumeAt;    // scaled time, for WaitForSeconds
        internal int frame;          // the frame in which it last ran
        internal Coroutine() { }
    }

    internal static class Coroutines {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null || !owner) return null;
            if (!owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c) {
            c.frame = Engine.frameCount;
            bool more;
            try {
                more = c.routine.MoveNext();
            } catch (Exception e) {
                Engine.LogException(e);
                more = false;
            }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            // Any other yielded object, such as Unity's WaitForFixedUpdate or WaitForEndOfFrame,
            // counts here as a plain one-frame wait, while Unity gives those their own timing.
            c.waitFor = y is Coroutine || y is AsyncOperation ? y : null;
            c.resumeAt = y is WaitForSeconds w ? Time.now + w.seconds : 0.0;
        }

        static void Finish(Coroutine c) {
            c.done = true;
            running.Remove(c);
            foreach (Coroutine p in running.ToArray())
                if (p.waitFor == c && !p.done && p.frame < Engine.frameCount && Alive(p)) Step(p);
        }

        static bool Alive(Coroutine c) { return c.owner && c.owner.gameObject.activeInHierarchy; }

        // The coroutine phase of a frame: resume those whose wait is over.
        internal static void Resume() {
            foreach (Coroutine c in running.ToArray()) {
                if (c.done) continue;
                if (!Alive(c)) { Stop(c); continue; }
                if (c.frame >= Engine.frameCount) continue;
                if (c.waitFor is Coroutine sub && !sub.done) continue;
                if (c.waitFor is AsyncOperation op && !op.done) continue;
                if (Time.now < c.resumeAt - 1e-6) continue;
                Step(c);
            }
        }

        static void Stop(Coroutine c) {
            c.done = true;
            running.Remove(c);
        }

        // Stops the coroutines of every script on these objects (deactivated or destroyed).
        internal static void StopOn(ICollection<GameObject> objects) {
            foreach (Coroutine c in running.ToArray())
                if (!c.owner || objects.Contains(c.owner.gameObject)) Stop(c);
        }

        internal static void StopOn(MonoBehaviour owner) {
            foreach (Coroutine c in running.ToArray())
                if (ReferenceEquals(c.owner, owner)) Stop(c);
        }
    }
}
