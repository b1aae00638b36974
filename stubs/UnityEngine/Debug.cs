// Stand-in for Unity's Debug (UnityEngine): logs to standard output with a "[Log] ", "[Warning] " or
// "[Error] " prefix and raises Application.logMessageReceived. The host turns on isDebugBuild with
// Debug.SetDebugBuild(true) (a development build); it is false otherwise.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static bool s_debugBuild;

        public static bool isDebugBuild { get { return s_debugBuild; } }

        /// <summary>Host hook: marks the run as a development build.</summary>
        public static void SetDebugBuild(bool value) { s_debugBuild = value; }

        static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, "[Log] ", message); }
        /// <summary>
        /// The context argument is ignored in this stub and in the other context overloads below,
        /// unlike Unity, which uses it to link the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, "[Warning] ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, "[Error] ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "[Error] ", exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "[Error] ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, "[Error] ", message); }

        /// <summary>
        /// DrawLine and DrawRay draw nothing in this stub, unlike Unity, which draws the line or
        /// ray in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
