// Stand-in for the Unity engine, written for this project: Debug (one line to stdout per message, plus Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        // Settable by the host (Engine.DebugBuild); false by default.
        public static bool isDebugBuild { get { return Engine.DebugBuild; } }

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, ""); }

        // An exception thrown by a Unity message or a coroutine.
        internal static void LogExceptionInternal(Exception e, Object context)
        {
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string level;
            switch (type)
            {
                case LogType.Warning: level = "Warning"; break;
                case LogType.Error: level = "Error"; break;
                case LogType.Exception: level = "Exception"; break;
                default: level = "Log"; break;
            }
            Console.Out.WriteLine("[" + level + "] " + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
