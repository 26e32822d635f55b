// Stand-in for UnityEngine's Collider, SphereCollider and BoxCollider (Unity 4 API): plain world-space
// spheres and axis-aligned boxes, used by Physics.cs for raycasts, overlaps, triggers and ground.
using System;

namespace UnityEngine {
    public class Collider : Component {
        /// <summary>
        /// A plain field here, where Unity's Collider.enabled is a property.
        /// </summary>
        public bool enabled = true;
        public bool isTrigger;

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) {
                        return rb;
                    }
                }
                return null;
            }
        }

        // Shape tests in world space. A plain Collider (added through RequireComponent) has no shape.
        internal virtual bool Bounds(out Vector3 min, out Vector3 max) {
            min = max = Vector3.zero;
            return false;
        }

        // Distance from p to the shape (0 inside it).
        internal virtual float DistanceTo(Vector3 p) {
            return float.PositiveInfinity;
        }

        // Where a ray (dir normalized) enters the shape; a ray starting inside does not hit it.
        internal virtual bool RayHit(Vector3 origin, Vector3 dir, out float t) {
            t = 0f;
            return false;
        }

        // Height of the shape's top surface above the point (x, z), if the shape covers it.
        internal virtual bool TopAt(float x, float z, out float top) {
            top = 0f;
            return false;
        }

        internal bool Overlaps(Collider other) {
            SphereCollider s = this as SphereCollider;
            if (s == null) {
                s = other as SphereCollider;
                other = this;
            }
            if (s != null) {
                return other.DistanceTo(s.WorldCenter) <= s.WorldRadius;
            }
            Vector3 amin, amax, bmin, bmax;
            if (!Bounds(out amin, out amax) || !other.Bounds(out bmin, out bmax)) {
                return false;
            }
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius {
            get {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Bounds(out Vector3 min, out Vector3 max) {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            min = new Vector3(c.x - r, c.y - r, c.z - r);
            max = new Vector3(c.x + r, c.y + r, c.z + r);
            return true;
        }

        internal override float DistanceTo(Vector3 p) {
            return Math.Max(0f, (p - WorldCenter).magnitude - WorldRadius);
        }

        internal override bool RayHit(Vector3 origin, Vector3 dir, out float t) {
            t = 0f;
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius;
            float c = Vector3.Dot(oc, oc) - r * r;
            if (c <= 0f) {
                return false;
            }
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - c;
            if (b > 0f || disc < 0f) {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }

        internal override bool TopAt(float x, float z, out float top) {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            float d2 = (x - c.x) * (x - c.x) + (z - c.z) * (z - c.z);
            top = 0f;
            if (d2 > r * r) {
                return false;
            }
            top = c.y + (float)Math.Sqrt(r * r - d2);
            return true;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Unity's box turns with the transform; this box stays aligned to the world axes, so
        /// rotation moves only its centre. For example, a 2 x 1 x 1 box turned 90 degrees about y
        /// still spans 2 along x.
        /// </summary>
        internal override bool Bounds(out Vector3 min, out Vector3 max) {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            Vector3 h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            min = c - h;
            max = c + h;
            return true;
        }

        internal override float DistanceTo(Vector3 p) {
            Vector3 min, max;
            Bounds(out min, out max);
            Vector3 q = new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y),
                                    Math.Clamp(p.z, min.z, max.z));
            return (p - q).magnitude;
        }

        // Slab test on the three axes.
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float t) {
            Vector3 min, max;
            Bounds(out min, out max);
            t = 0f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-8f) {
                    if (o[i] < lo[i] || o[i] > hi[i]) {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter <= 0f || enter > exit) {
                return false;
            }
            t = enter;
            return true;
        }

        internal override bool TopAt(float x, float z, out float top) {
            Vector3 min, max;
            Bounds(out min, out max);
            top = max.y;
            return x >= min.x && x <= max.x && z >= min.z && z <= max.z;
        }
    }
}
