// Stand-in for UnityEngine's Random (Unity 4 API): a seedable System.Random behind Unity's rules
// (value and the float Range include both ends, the int Range excludes max).
namespace UnityEngine {
    public static class Random {
        static System.Random rng = new System.Random();

        internal static void Seed(int seed) {
            rng = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value {
            get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max) {
            float v = min + (max - min) * value;
            return Mathf.Clamp(v, Mathf.Min(min, max), Mathf.Max(min, max));
        }

        // In [min, max): max is never returned; min when max <= min.
        public static int Range(int min, int max) {
            if (max <= min) {
                return min;
            }
            return rng.Next(min, max);
        }
    }
}
