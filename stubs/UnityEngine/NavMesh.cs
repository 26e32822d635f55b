// Stand-in for UnityEngine's NavMeshAgent, NavMesh and NavMeshHit (Unity 4 API): the ground is flat and
// all walkable, so an agent walks straight to its destination, keeping its height.
using System;

namespace UnityEngine {
    public struct NavMeshHit {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh {
        // Every point is on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;

        [NonSerialized] bool hasPath;
        [NonSerialized] bool stopped;
        [NonSerialized] Vector3 target;
        [NonSerialized] Vector3 moved;

        public Vector3 destination {
            get { return hasPath ? target : transform.position; }
            set { SetDestination(value); }
        }

        // A new destination also ends a Stop().
        public bool SetDestination(Vector3 target) {
            this.target = target;
            hasPath = true;
            stopped = false;
            return true;
        }

        // Flat distance to the destination; 0 without one.
        public float remainingDistance {
            get { return hasPath ? Flat(target - transform.position).magnitude : 0f; }
        }

        public Vector3 velocity {
            get { return stopped || !enabled ? Vector3.zero : moved; }
        }

        // Where the next step will take the agent.
        public Vector3 nextPosition {
            get {
                Vector3 pos = transform.position;
                Vector3 to = hasPath ? Flat(target - pos) : Vector3.zero;
                float dist = to.magnitude;
                if (stopped || dist <= stoppingDistance + 1e-4f) {
                    return pos;
                }
                return pos + to * (Math.Min(speed * Time.deltaTime, dist) / dist);
            }
        }

        public void Stop() {
            stopped = true;
            moved = Vector3.zero;
        }

        public void Stop(bool stopUpdates) {
            Stop();
        }

        public void Resume() {
            stopped = false;
        }

        static Vector3 Flat(Vector3 v) {
            return new Vector3(v.x, 0f, v.z);
        }

        internal static void StepAll(float dt) {
            foreach (NavMeshAgent agent in Engine.Live<NavMeshAgent>()) {
                agent.Step(dt);
            }
        }

        void Step(float dt) {
            moved = Vector3.zero;
            if (!hasPath || stopped || dt <= 0f) {
                return;
            }
            Transform tr = transform;
            Vector3 pos = tr.position;
            Vector3 to = Flat(target - pos);
            float dist = to.magnitude;
            if (dist <= stoppingDistance + 1e-4f || speed <= 0f) {
                return;
            }
            Vector3 dir = to / dist;
            Vector3 step = dir * Math.Min(speed * dt, dist);
            // The last step lands on the destination itself, so remainingDistance is then 0.
            tr.position = speed * dt >= dist ? new Vector3(target.x, pos.y, target.z) : pos + step;
            moved = step / dt;
            // Turn toward the motion about the vertical axis at angularSpeed degrees per second.
            Vector3 fwd = tr.forward;
            float yaw = (float)Math.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg;
            float want = (float)Math.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            float turn = Mathf.Clamp(Mathf.DeltaAngle(yaw, want), -angularSpeed * dt, angularSpeed * dt);
            tr.rotation = Quaternion.Euler(0f, yaw + turn, 0f);
        }
    }
}
