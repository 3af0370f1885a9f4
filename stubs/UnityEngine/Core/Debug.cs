// Stand-in for UnityEngine.Debug: log lines go to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false here; in the Unity Editor and development builds it is true.
            get { return false; }
        }

        public static void Log(object message)
        {
            Console.Out.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Exception: " + exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
