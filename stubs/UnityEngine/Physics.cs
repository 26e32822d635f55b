// Stand-in for UnityEngine's Physics and RaycastHit (Unity 4 API): raycasts and overlaps against the
// live colliders, and a plain step: bodies fall, rest on the ground below them, and triggers report.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public struct RaycastHit {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        // The hit body's transform, or the collider's when it has none.
        public Transform transform {
            get {
                Rigidbody rb = rigidbody;
                if (rb != null) {
                    return rb.transform;
                }
                return collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics {
        /// <summary>
        /// Gravity is fixed at Unity's default value, whereas Unity lets Physics.gravity be changed
        /// at run time and applies it as a vector.
        /// </summary>
        const float gravity = -9.81f;

        // An unordered pair of colliders, compared by reference.
        struct Pair : IEquatable<Pair> {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b))
                    || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        static List<Pair> touching = new List<Pair>();

        static List<Collider> LiveColliders() {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Engine.Live<Collider>()) {
                if (c.enabled) {
                    list.Add(c);
                }
            }
            return list;
        }

        static bool InMask(Collider c, int layerMask) {
            int layer = c.gameObject.layer;
            return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }

        // The nearest collider in the mask along the ray within distance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance,
                                   int layerMask) {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) {
                return false;
            }
            Collider best = null;
            float bestT = distance;
            foreach (Collider c in LiveColliders()) {
                float t;
                if (InMask(c, layerMask) && c.RayHit(origin, dir, out t) && t <= bestT) {
                    best = c;
                    bestT = t;
                }
            }
            if (best == null) {
                return false;
            }
            hitInfo.collider = best;
            hitInfo.distance = bestT;
            hitInfo.point = origin + dir * bestT;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders()) {
                if (InMask(c, layerMask) && c.DistanceTo(position) <= radius) {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // Remembered pairs neither trigger nor carry each other as ground.
        public static void IgnoreCollision(Collider collider1, Collider collider2) {
            if (collider1 != null && collider2 != null) {
                ignored.Add(new Pair(collider1, collider2));
            }
        }

        internal static void Step(float dt) {
            List<Collider> cols = LiveColliders();
            Dictionary<Collider, Rigidbody> bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in cols) {
                bodyOf[c] = c.attachedRigidbody;
            }
            foreach (Rigidbody rb in Engine.Live<Rigidbody>()) {
                if (rb != null && !rb.isKinematic) {
                    Move(rb, dt, cols, bodyOf);
                }
            }
            Triggers(cols, bodyOf);
        }

        static void Move(Rigidbody rb, float dt, List<Collider> cols, Dictionary<Collider, Rigidbody> bodyOf) {
            Transform tr = rb.transform;
            Vector3 pos = tr.position;
            // The body's lowest solid collider is what rests (its position when it has none).
            List<Collider> own = new List<Collider>();
            float bottom = pos.y, middle = pos.y, footX = pos.x, footZ = pos.z;
            bool solid = false;
            foreach (Collider c in cols) {
                if (!ReferenceEquals(bodyOf[c], rb)) {
                    continue;
                }
                own.Add(c);
                Vector3 min, max;
                if (!c.isTrigger && c.Bounds(out min, out max) && (!solid || min.y < bottom)) {
                    solid = true;
                    bottom = min.y;
                    middle = (min.y + max.y) * 0.5f;
                    footX = (min.x + max.x) * 0.5f;
                    footZ = (min.z + max.z) * 0.5f;
                }
            }
            if (rb.useGravity) {
                rb.velocity += new Vector3(0f, gravity * dt, 0f);
            }
            // No drag is applied here, unlike Unity, which damps a body's velocity and angular
            // velocity by its drag settings on every step.
            Vector3 next = pos + rb.velocity * dt;
            Vector3 shift = next - pos;
            // The ground: the highest top of a solid collider under the foot, at or below the body's middle
            // (not one that moves with the body).
            float ground = float.NegativeInfinity;
            foreach (Collider c in cols) {
                float top;
                if (c.isTrigger || ReferenceEquals(bodyOf[c], rb) || IsUnder(c.transform, tr) || IgnoredWithAny(c, own)) {
                    continue;
                }
                if (c.TopAt(footX + shift.x, footZ + shift.z, out top) && top <= middle + 1e-4f && top > ground) {
                    ground = top;
                }
            }
            // Only landing on ground from above is resolved. Unlike Unity's solver, which keeps
            // colliders apart in every direction, there are no sideways contacts, no bounce and no
            // pushing between bodies.
            if (rb.velocity.y <= 0f && bottom + shift.y <= ground) {
                next.y = ground - (bottom - pos.y);
                rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            }
            tr.position = next;
            Vector3 w = rb.angularVelocity;
            float rate = w.magnitude;
            if (rate > 0f) {
                tr.rotation = Quaternion.AngleAxis(rate * dt * Mathf.Rad2Deg, w / rate) * tr.rotation;
            }
        }

        static bool IsUnder(Transform t, Transform root) {
            for (; t != null; t = t.parent) {
                if (ReferenceEquals(t, root)) {
                    return true;
                }
            }
            return false;
        }

        static bool IgnoredWithAny(Collider c, List<Collider> own) {
            if (ignored.Count == 0) {
                return false;
            }
            foreach (Collider o in own) {
                if (ignored.Contains(new Pair(c, o))) {
                    return true;
                }
            }
            return false;
        }

        // OnTriggerEnter/OnTriggerExit to both objects when a trigger starts or stops overlapping another
        // collider and one of the two has a Rigidbody (colliders of one body never meet).
        static void Triggers(List<Collider> cols, Dictionary<Collider, Rigidbody> bodyOf) {
            List<Pair> now = new List<Pair>();
            for (int i = 0; i < cols.Count; i++) {
                for (int j = i + 1; j < cols.Count; j++) {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodyOf[a], rb = bodyOf[b];
                    // Only OnTriggerEnter and OnTriggerExit are sent. Unity also sends
                    // OnTriggerStay on every step while a pair overlaps, and OnCollision messages
                    // for solid contacts.
                    if ((!a.isTrigger && !b.isTrigger) || (ra == null && rb == null) || ReferenceEquals(ra, rb)) {
                        continue;
                    }
                    Pair p = new Pair(a, b);
                    if (!ignored.Contains(p) && a.Overlaps(b)) {
                        now.Add(p);
                    }
                }
            }
            HashSet<Pair> nowSet = new HashSet<Pair>(now);
            HashSet<Pair> before = new HashSet<Pair>(touching);
            List<Pair> was = touching;
            touching = now;
            foreach (Pair p in was) {
                if (!nowSet.Contains(p)) {
                    Send(p.a, "OnTriggerExit", p.b);
                    Send(p.b, "OnTriggerExit", p.a);
                }
            }
            foreach (Pair p in now) {
                if (!before.Contains(p)) {
                    Send(p.a, "OnTriggerEnter", p.b);
                    Send(p.b, "OnTriggerEnter", p.a);
                }
            }
        }

        // Only to a receiver that still lives.
        static void Send(Collider to, string message, Collider other) {
            if (to != null && to.gameObject != null) {
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
