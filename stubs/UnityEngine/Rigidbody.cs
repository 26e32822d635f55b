// Stand-in for UnityEngine's Rigidbody and ForceMode (Unity 4 API): a velocity that Physics.Step applies;
// forces change the velocity at once.
namespace UnityEngine {
    public enum ForceMode {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public sealed class Rigidbody : Component {
        [System.NonSerialized] public Vector3 velocity;
        [System.NonSerialized] public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;

        public void AddForce(Vector3 force) {
            AddForce(force, ForceMode.Force);
        }

        // A force acts over one physics step; kinematic bodies ignore forces.
        public void AddForce(Vector3 force, ForceMode mode) {
            if (isKinematic) {
                return;
            }
            switch (mode) {
                case ForceMode.Force: velocity += force * (Engine.fixedDeltaTime / mass); break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        // An impulse away from the point (lowered by upwardsModifier, which lifts the body), falling off
        // to 0 at explosionRadius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
                                      float upwardsModifier) {
            Vector3 pos = transform.position;
            float dist = Vector3.Distance(pos, explosionPosition);
            if (explosionRadius > 0f && dist >= explosionRadius) {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = (pos - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (dir == Vector3.zero) {
                dir = Vector3.up;
            }
            AddForce(dir * (explosionForce * falloff), ForceMode.Impulse);
        }

        // Applied as a plain force at the centre (no torque).
        public void AddForceAtPosition(Vector3 force, Vector3 position) {
            AddForce(force, ForceMode.Force);
        }
    }
}
