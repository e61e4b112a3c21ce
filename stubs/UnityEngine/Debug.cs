// Stand-in for UnityEngine.Debug: log lines go to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message?.ToString() ?? "Null");
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        }
    }
}
