// Stand-in for UnityEngine.Time (Unity 4 API): game time advanced by the frame loop, 0.02 s a frame.
namespace UnityEngine {

    public static class Time {
        internal static double now, real, levelStart;   // scaled time, unscaled time, scaled time of the last load
        internal static float delta, scale = 1f;
        internal static bool inFixed;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return inFixed ? Engine.fixedDeltaTime : delta; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
        public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
    }
}
