// Stand-in for Prime31's Facebook plugin (FacebookAndroid, FacebookManager, Facebook): a device with
// no Facebook account signed in. No session opens, so no event is raised; a post is refused.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public enum FacebookSessionDefaultAudience
    {
        OnlyMe,
        Friends,
        Everyone
    }

    public class P31Error
    {
        public string message;
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<P31Error> dialogFailedEvent;
    }

    public static class FacebookAndroid
    {
        public static bool isSessionValid()
        {
            return false;
        }

        public static void loginWithPublishPermissions(string[] permissions)
        {
        }

        public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
        {
        }

        public static void showDialog(string dialogType, Dictionary<string, string> parameters)
        {
        }
    }

    public class Facebook
    {
        public static Facebook instance { get; } = new Facebook();

        public void postImage(byte[] image, string message, Action<string, object> completion)
        {
            completion?.Invoke("No Facebook session", null);
        }
    }
}
