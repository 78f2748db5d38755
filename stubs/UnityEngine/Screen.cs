// Stand-in for the Unity engine: Screen (a phone-sized screen; the host may set the values).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            dpi = 320f;
        }
    }
}
