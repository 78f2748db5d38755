// Stand-in for the Google Play Games plugin: its platform, which Activate puts behind the Social
// API. No account is signed in here (see stubs/Social), so signing out changes nothing.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public void SignOut()
        {
        }
    }
}
