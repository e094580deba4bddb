// Stand-in for the engine's Debug (UnityEngine): one console line a message, and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        [ThreadStatic] static bool inLog;

        /// <summary>
        /// Only exceptions carry a stack trace here; Unity passes handlers one for every message.
        /// </summary>
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => LogException(exception, null);
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight the object in the Editor.
        /// </summary>
        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, exception == null ? "null" : $"{exception.GetType().Name}: {exception.Message}", exception?.ToString() ?? "");

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message is null ? "Null" : message is Object o && Object.IsNull(o) ? "null" : message.ToString();
            string prefix = type switch
            {
                LogType.Warning => "Warning: ",
                LogType.Error => "Error: ",
                LogType.Exception => "Exception: ",
                LogType.Assert => "Assertion: ",
                _ => "",
            };
            lock (gate)
            {
                var writer = type == LogType.Log ? Console.Out : Console.Error;
                writer.WriteLine(prefix + text);
                if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) writer.WriteLine(stackTrace);
                writer.Flush();
            }
            // A handler that logs again does not recurse into the handlers.
            if (inLog) return;
            inLog = true;
            try { Application.RaiseLog(text, stackTrace ?? "", type); }
            finally { inLog = false; }
        }
    }
}
