// Stand-in for UnityEngine's legacy ParticleEmitter (Unity 4 API): keeps its settings; there are no particles.
namespace UnityEngine {
    public class ParticleEmitter : Component {
        public bool emit = true;
        public float maxSize = 3f;

        // One burst of particles: nothing to show here.
        public void Emit() {
        }
    }
}
