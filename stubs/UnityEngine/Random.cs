// Stand-in for the Unity engine: Random (seedable through InitState; EngineLoop.Reset seeds it with 0).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)_random.NextDouble();
        }
    }
}
