// Stand-in for UnityEngine's Debug (the engine is not available here): log lines go to standard output, drawing is ignored.
namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        /// <summary>
        /// Break does nothing here, unlike the Unity editor, which pauses. isDebugBuild above is
        /// fixed at true whatever the build.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(string prefix, object message)
        {
            System.Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace('\n', ' '));
        }
    }
}
