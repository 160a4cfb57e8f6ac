// Stand-in for UnityEngine.Debug (engine): every Log* message goes to EngineHost.Logs and the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>
    /// Unity's Debug also has context overloads, LogWarningFormat, LogErrorFormat, Assert and
    /// DrawLine; this stub has none of them.
    /// </summary>
    public static class Debug
    {
        internal static void Write(LogType type, string message)
        {
            EngineHost.Logs.Add(message);
            if (EngineHost.ConsoleOutput) Console.WriteLine("[" + type + "] " + message);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogException(Exception exception) { EngineHost.Exceptions.Add(exception); Write(LogType.Exception, exception.ToString()); }
    }
}
