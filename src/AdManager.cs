using System;
using UnityEngine.Advertisements;

/// <summary>The game's rewarded video ads, shown by the device's ad service.</summary>
public class AdManager : PersistentSingleton<AdManager>
{
    public string placementId = "rewardedVideo";

    public bool IsAdReady
    {
        get { return Advertisement.IsReady(placementId); }
    }

    public void ShowAd(Action<ShowResult> callback)
    {
        Advertisement.Show(placementId, new ShowOptions { resultCallback = callback });
    }
}
