// Stand-in for UnityEngine.Debug and LogType: logs go to standard output, the player log and Application.logMessageReceived (Unity engine, UnityEngine.CoreModule).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        // The process's standard output, whatever Console.Out is pointed at later.
        internal static readonly System.IO.TextWriter s_Output = new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        // The player log at Application.consoleLogPath, started afresh at each launch (EngineHost.Reset).
        private static System.IO.StreamWriter s_PlayerLog;

        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context argument is dropped here, while Unity uses it to point the Editor console at
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            string condition = exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message;
            Emit(condition, exception?.StackTrace ?? "", LogType.Exception);
        }

        internal static void StartPlayerLog()
        {
            s_PlayerLog?.Dispose();
            s_PlayerLog = new System.IO.StreamWriter(Application.consoleLogPath, false) { AutoFlush = true };
        }

        private static void Write(object message, LogType type)
        {
            string condition = message?.ToString() ?? "Null";
            // Plain logs get an empty stack trace here, whereas Unity passes a script stack trace
            // for them by default.
            string stackTrace = type == LogType.Log ? "" : new StackTrace(2, true).ToString();
            Emit(condition, stackTrace, type);
        }

        private static void Emit(string condition, string stackTrace, LogType type)
        {
            s_Output.WriteLine(condition);
            s_PlayerLog?.WriteLine(condition);
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
