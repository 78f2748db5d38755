/*
 * Thin wrappers over Unity's console logging. Assert never throws or stops execution: a false
 * condition only logs an error, "Assertion failed" by default. LogError with a context appends the
 * context's string form in parentheses, so a message "x" with context 3 logs "x (3)".
 */
using UnityEngine;

namespace Assets._Debug
{
    public static class DebugManager
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(string message, object context)
        {
            UnityEngine.Debug.LogError(message + " (" + context + ")");
        }

        public static void Assert(bool condition)
        {
            Assert(condition, "Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                UnityEngine.Debug.LogError(message);
            }
        }
    }
}
