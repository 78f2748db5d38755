// Stand-in for Unity Ads (UnityEngine.Advertisements), the device's ad service. Nothing is shown:
// the host sets whether an ad is ready (not by default) and the result the next shown ad ends
// with; an ad shown while none is ready fails.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool Ready;

        public static ShowResult Result = ShowResult.Finished;

        public static bool IsReady(string placementId = null)
        {
            return Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = Ready ? Result : ShowResult.Failed;
            Ready = false;
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
