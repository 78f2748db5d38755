/*
 * Runs a rewarded-ad dialog. ShowPopup opens it only when AdManager reports an ad ready, and
 * WatchAd plays the ad. The result callback swaps the before-watch buttons for the after-watch
 * buttons and shows either the reward panel or the failure panel. A finished ad also sends a
 * bonus-reagent request to the server, whose reply is only logged.
 */
using UnityEngine;
using _GUI._Daikon.Core;
using UnityEngine.Advertisements;

public class UIWatchAdDialog : UIElement {

    /// <summary>
    /// Set in Awake, so the most recently awakened dialog replaces any earlier one.
    /// </summary>
    public static UIWatchAdDialog instance;
    public dfControl AdButton;
    public dfControl RewardControl;
    public dfControl FailedControl;
    public dfControl BeforeWatchButtons;
    public dfControl AfterWatchButtons;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

	public void WatchAd()
	{
		AdManager.instance.ShowAd (ShowAdCallback);
	}

	public void ShowAdCallback(ShowResult result)
	{
		Debug.Log ("Watching ad status: " + result);

		switch (result) 
		{
		case ShowResult.Finished:
			AdButton.Hide ();
			RewardControl.Show ();
			BeforeWatchButtons.Hide ();
			AfterWatchButtons.Show ();
			PersistentSingleton<ServiceManager>.instance.AddBonusReagents (BonusType.Ad, AddBonusReagentsCallback);
			break;
		// Any result other than Finished, such as Skipped or Failed, shows the failure panel and
		// requests no bonus.
		default:
			AdButton.Hide ();
			FailedControl.Show ();
			BeforeWatchButtons.Hide ();
			AfterWatchButtons.Show ();
			break;
		}
	}

	/// <summary>
	/// Switches to the after-watch buttons without showing either the reward or the failure panel.
	/// </summary>
	public void ForceHide()
	{
		AdButton.Hide ();
		BeforeWatchButtons.Hide ();
		AfterWatchButtons.Show ();
	}

    public override void Show()
    {
        base.Show();
        BeforeWatchButtons.Show();
        AfterWatchButtons.Hide();
    }

    /// <summary>
    /// Returns false and leaves the dialog closed when no ad is loaded.
    /// </summary>
    public bool ShowPopup()
    {
        if (AdManager.instance.IsAdReady)
        {
            Show();
            return true;
        }

        return false;
    }

    public void AddBonusReagentsCallback(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
    {
        if (obj == null)
        {
            Debug.LogError("Unable to get bonus reagents!");
            return;
        }

        // A true reply means the bonus was granted; false means it was refused as a repeat claim.
        if ((bool)obj)
        {
            Debug.Log("Got bonus reagents: " + 5);
        }
        else
        {
            Debug.Log("Can't get bonus again!");
        }
    }
}
