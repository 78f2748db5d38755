// Stand-in for the Unity engine: Time (the clock that EngineLoop.Frame advances).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// deltaTime is the step as given, with no timeScale or maximumDeltaTime cap, unlike Unity.
        /// </summary>
        internal static void Advance(float seconds)
        {
            frameCount++;
            realtimeSinceStartup += seconds;
            deltaTime = seconds;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
