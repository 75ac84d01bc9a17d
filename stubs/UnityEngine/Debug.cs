// Stands in for UnityEngine.Debug and the ILogger behind Debug.unityLogger: messages go to Console.Out, warnings,
// errors and exceptions with a prefix; nothing is written while unityLogger.logEnabled is false.
// Leaves out LogFormat, Assert, DrawLine/DrawRay, Break, contexts and the rest of ILogger/ILogHandler.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        private static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Out.WriteLine(prefix + (message ?? "Null"));
            }
        }
    }
}
