// Stand-in for Unity: Debug (log to standard error; Application.logMessageReceived gets every line).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Echo) Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, message is Exception e ? e.StackTrace ?? "" : "", type);
        }

        // Stand-in's own: whether log lines are also written to standard error.
        public static bool Echo { get; set; } = true;
    }
}
