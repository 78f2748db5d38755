// Stand-in for Prime31's Twitter plugin (TwitterAndroid, TwitterManager): a device with no Twitter
// account signed in. The login dialog brings no account, so no event is raised.
using System;

namespace Prime31
{
    public static class TwitterManager
    {
        public static event Action<string> loginSucceededEvent;
        public static event Action<object> requestDidFinishEvent;
        public static event Action<string> requestDidFailEvent;
    }

    public static class TwitterAndroid
    {
        public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
        {
        }

        public static bool isLoggedIn()
        {
            return false;
        }

        public static void showLoginDialog(bool useExternalBrowser)
        {
        }

        public static void postStatusUpdate(string status, byte[] image)
        {
        }
    }
}
