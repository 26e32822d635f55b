// Stand-in for UnityEngine's Mathf (Unity 4 API): float math with Unity's rules (Lerp clamps t, DeltaAngle
// in (-180, 180], Approximately with a relative tolerance); only the members the game calls.
using System;

namespace UnityEngine {
    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Min(float a, float b) {
            return a < b ? a : b;
        }

        public static float Max(float a, float b) {
            return a > b ? a : b;
        }

        public static int Min(int a, int b) {
            return a < b ? a : b;
        }

        public static int Max(int a, int b) {
            return a > b ? a : b;
        }

        public static float Floor(float f) {
            return (float)Math.Floor(f);
        }

        public static float Atan2(float y, float x) {
            return (float)Math.Atan2(y, x);
        }

        public static float Clamp(float value, float min, float max) {
            if (value < min) {
                return min;
            }
            if (value > max) {
                return max;
            }
            return value;
        }

        // t is clamped to [0, 1].
        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }

        // The shortest signed turn in degrees from current to target, in (-180, 180].
        public static float DeltaAngle(float current, float target) {
            float d = target - current;
            d -= (float)Math.Floor(d / 360f) * 360f;
            if (d > 180f) {
                d -= 360f;
            }
            return d;
        }

        // Equal within a millionth of the larger magnitude (or a few float epsilons near zero).
        public static bool Approximately(float a, float b) {
            float tolerance = Max(1e-6f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
            return Abs(b - a) < tolerance;
        }
    }
}
