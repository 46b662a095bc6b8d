// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    // The console is the log.
    public static class Debug
    {
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        /// <summary>
        /// context is ignored here; Unity links the message to it.
        /// </summary>
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }
}
