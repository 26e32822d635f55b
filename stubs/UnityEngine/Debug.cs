// Stand-in for UnityEngine.Debug (Unity 4 API): each log call writes one line through Engine.Log;
// DrawLine draws nothing.
namespace UnityEngine {

    public static class Debug {
        static string Text(object message) {
            string s = message == null ? "Null" : message.ToString();
            // Line breaks become spaces, while Unity keeps multi-line messages whole.
            return s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        public static void Log(object message) { Engine.Log(Text(message)); }
        /// <summary>
        /// The context is ignored; in Unity it links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Engine.Log(Text(message)); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + Text(message)); }
        public static void LogError(object message) { Engine.Log("Error: " + Text(message)); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
