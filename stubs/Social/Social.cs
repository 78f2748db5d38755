// Stand-in for the Unity engine's Social API (Game Center on iOS, Google Play Games on Android once
// activated): a device with no account signed in. Authentication is refused; scores and the
// platform's own screens go nowhere.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public string id => "";

            public bool authenticated => false;

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public static void ShowLeaderboardUI()
        {
        }

        public static void ShowAchievementsUI()
        {
        }
    }
}
