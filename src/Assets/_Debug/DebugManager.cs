using UnityEngine;

namespace Assets._Debug
{
    public static class DebugManager
    {
        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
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
