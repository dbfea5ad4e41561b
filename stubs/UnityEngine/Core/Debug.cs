// Stand-in for the Unity engine (UnityEngine): Debug and its logger. Messages are written to the console and
// handed to Application.logMessageReceived. Written from the project's callers.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    public sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        // Unity's filter lets through the types up to the filter (Error < Assert < Warning < Log); exceptions always.
        public bool IsLogTypeAllowed(LogType logType) =>
            logEnabled && (logType == LogType.Exception || (filterLogType == LogType.Exception ? false : logType <= filterLogType));

    }

    public static class Debug
    {
        static readonly object s_lock = new object();
        static readonly Logger s_logger = new Logger();

        public static ILogger unityLogger => s_logger;
        internal static void ResetLogger() { s_logger.logEnabled = true; s_logger.filterLogType = LogType.Log; }
        /// <summary>
        /// Always true here; in Unity it is false in players that are not development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, object message, Exception e)
        {
            if (!s_logger.IsLogTypeAllowed(type)) return;
            string text = e != null ? e.GetType().FullName + ": " + e.Message : message == null ? "Null" : message.ToString();
            string stack = e != null ? e.StackTrace ?? "" : "";
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
            lock (s_lock)
            {
                Console.WriteLine(prefix + (e != null ? e.ToString() : text));
            }
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// The context object is ignored here and in the other overloads that take one; Unity
        /// attaches it to the message so the editor can select it.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => Write(LogType.Exception, null, exception ?? new NullReferenceException());
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message, null); }

        /// <summary>
        /// These and the DrawRay overloads draw nothing here; in Unity they draw lines in the Scene
        /// view, and in the Game view when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
