// Stand-in for Unity's UnityEngine.Debug: the log goes to standard output and to
// Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly ILogger logger = new DebugLogger();

        public static ILogger unityLogger
        {
            get { return logger; }
        }

        /// <summary>
        /// Always false in this stub; Unity returns true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message) { Write("", message, LogType.Log); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the console entry to that
        /// object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error: ", message, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, LogType.Exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        /// <summary>
        /// A failed assertion is logged as LogType.Error with an "Assertion failed" prefix here,
        /// whereas Unity's Debug.Assert logs it with LogType.Assert.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + message);
            }
        }

        /// <summary>Prints the message, then hands it to Application.logMessageReceived.</summary>
        private static void Write(string prefix, object message, LogType type)
        {
            Console.WriteLine(prefix + message);
            Application.CallLogMessageReceived(message == null ? "Null" : message.ToString(), type);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Does nothing here; Unity's Debug.Break pauses the Editor.
        /// </summary>
        public static void Break() { }
    }

    /// <summary>Unity's logger interface; the game only passes it around as a parameter type.</summary>
    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
        void Log(LogType logType, object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
        bool IsLogTypeAllowed(LogType logType);
    }

    /// <summary>Debug.unityLogger: writes through Debug.</summary>
    internal sealed class DebugLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType)
        {
            return logEnabled && (logType == LogType.Exception || logType <= filterLogType);
        }

        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(string tag, object message) { Log(LogType.Log, tag + ": " + message); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag + ": " + message); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + message); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { Log(logType, string.Format(format, args)); }
        public void LogException(Exception exception, Object context) { LogException(exception); }

        public void LogException(Exception exception)
        {
            if (logEnabled)
            {
                Debug.LogException(exception);
            }
        }

        public void Log(LogType logType, object message)
        {
            if (!IsLogTypeAllowed(logType))
            {
                return;
            }
            // Assert and Exception entries reach Application.logMessageReceived as LogType.Error
            // here, because they pass through Debug.LogError; Unity's logger keeps the given
            // LogType.
            if (logType == LogType.Error || logType == LogType.Assert || logType == LogType.Exception)
            {
                Debug.LogError(message);
            }
            else if (logType == LogType.Warning)
            {
                Debug.LogWarning(message);
            }
            else
            {
                Debug.Log(message);
            }
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
