// Stand-in for UnityEngine.Debug (Unity 4): the log goes to the standard error stream; drawing
// calls have no renderer to draw on.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Set false to keep the log quiet (the tests do).</summary>
        public static bool logEnabled = true;

        static void Write(string level, object message)
        {
            if (logEnabled) Console.Error.WriteLine(level + message);
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }
}
