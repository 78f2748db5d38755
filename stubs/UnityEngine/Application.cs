// Stand-in for the Unity engine: Application and its enums. The host may set platform,
// systemLanguage and internetReachability; Quit and OpenURL are recorded in EngineLoop.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Settable here so the host can choose the platform; in Unity this property is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string loadedLevelName { get; internal set; } = "";

        // Inside a frame the level loads at the end of it; from the host, at once.
        public static void LoadLevel(string name)
        {
            EngineLoop.LoadLevel(name);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            EngineLoop.LastOpenedUrl = url;
        }

        internal static void Reset()
        {
            platform = RuntimePlatform.WindowsEditor;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            loadedLevelName = "";
        }
    }
}
