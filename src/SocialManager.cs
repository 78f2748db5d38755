/*
 * Connects the game to the platform's social service and to Facebook and Twitter sharing. Awake
 * picks Game Center on iPhone or Google Play Games on Android, and Login authenticates through
 * Unity's Social API. A successful login leads into a chain of server checks (is the social ID
 * known, is the device UUID known) that ends in ConnectingDBState logging in, creating a user,
 * recovering the account, or saving the social ID. Each server call is queued as an AsyncTask on
 * the ServiceManager callback manager, and its callback continues the chain. Sharing captures a
 * screenshot, waits for a login flag that event handlers set, then posts, with sharingSubject and
 * isSharing linking the post to its result dialog.
 */
using Assets._Manager;
using Assets._GUI._Daikon.Popup;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using _GUI._Daikon.Popup;
using Prime31;

public class SocialManager : PersistentSingleton<SocialManager>
{
	/// <summary>
	/// Assigned in Awake from Application.platform; nearly every social member branches on whether
	/// it is GameCenter or GooglePlayGameServices.
	/// </summary>
	[HideInInspector]
	public SocialPlatform CurrentPlatform;
	bool displayWarning = false;
	public static string rewardsScreenshotFilename = "rewards.png";
	public static string scoresScreenshotFilename = "scores.png";

	/// <summary>
	/// Set false by FacebookLogin and true by the session-opened or reauthorization handler;
	/// Share_Coroutine polls it every 0.1 s before posting.
	/// </summary>
	bool facebookLocalLoggedIn = false;
	/// <summary>
	/// Set false at the start of TwitterLogin and true once a Twitter session exists;
	/// Share_Coroutine polls it before posting.
	/// </summary>
	bool twitterLocalLoggedIn = false;
	/// <summary>
	/// Only ever set to true in this class, so once publish permission is granted, later
	/// FacebookLogin calls return at once.
	/// </summary>
	bool authorizedForPublish = false;
	/// <summary>
	/// True from the moment a post is sent until a result handler runs; OnApplicationPause also
	/// clears it on resume and hides the loading dialog.
	/// </summary>
	bool isSharing = false;

	/// <summary>
	/// Saved by Share_Coroutine so the asynchronous Facebook and Twitter result handlers can pick
	/// the matching success message.
	/// </summary>
	SharingSubject sharingSubject;

	#region SOCIAL GAMING

	#region GENERAL FUNCTIONS
	/// <summary>
	/// Null on any other platform; OnLoginSuccess and UserSocialIDExistsCallback compare it with
	/// PlayerAccount.PlayerSocialID to spot a different social account.
	/// </summary>
	public string UserID
	{
		get
		{
			if (CurrentPlatform == SocialPlatform.GameCenter ||
			    CurrentPlatform == SocialPlatform.GooglePlayGameServices)
			{
				return Social.localUser.id;
			}
			else
			{
				return null;
			}
		}
	}

	public bool IsLoggedIn
	{
		get
		{
			if (CurrentPlatform == SocialPlatform.GameCenter ||
			    CurrentPlatform == SocialPlatform.GooglePlayGameServices)
			{
				return Social.localUser.authenticated;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// If the user is already authenticated, this runs the success path immediately. Otherwise it
	/// shows the platform's connecting popup and starts authentication, and on any other platform
	/// it does nothing.
	/// </summary>
	public void Login()
	{
		if (IsLoggedIn)
		{
			OnLoginSuccess();
		}
		else if (CurrentPlatform == SocialPlatform.GameCenter ||
		         CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			if (CurrentPlatform == SocialPlatform.GameCenter)
			{
				UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_GAMECENTER);
			}

			if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
			{
				UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_GAMESERVICES);
			}

			StartCoroutine(WaitForLogin_Coroutine());
		}
	}

	/// <summary>
	/// Authenticate is deferred to the end of the current frame, after Login has shown the
	/// connecting popup; its result arrives in ProcessAuthentication.
	/// </summary>
	IEnumerator WaitForLogin_Coroutine()
	{
		yield return new WaitForEndOfFrame();
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	/// <summary>
	/// Opts the player into social use and starts the server lookup of the current UserID. It runs
	/// from the override popup's first button or directly from OnLoginSuccess.
	/// </summary>
	void OnSocialLoginWarningYes()
	{
		PlayerAccount.UseSocial = true;
		
		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			CheckIfUserGameCenterIDExists();
		}

		if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			CheckIfUserGameServicesIDExists();
		}
	}
	
	void OnSocialLoginWarningNo()
	{
		PlayerAccount.UseSocial = false;
	}

	public void ProcessAuthentication(bool success)
	{
		if (success)
		{
			OnLoginSuccess();
		}
		else
		{
			OnLoginFailed();
		}
	}

	/// <summary>
	/// The connecting popup is hidden only while it is still the current popup, so unrelated popups
	/// stay open. Nothing further happens outside ConnectingDB, Login or MainMenu, or in offline
	/// mode.
	/// </summary>
	void OnLoginSuccess()
	{
		Debug.Log("User authenticated in social services");
		
		if (UIPopup.instance.CurrentPopupType == UIPopup.PopupType.CONNECTING_GAMECENTER ||
		    UIPopup.instance.CurrentPopupType == UIPopup.PopupType.CONNECTING_GAMESERVICES)
		{
			UIPopup.instance.Hide();
		}
		
		if (IsProperStateForSocial)
		{
			// A server account tied to a different social ID asks the user before anything
			// changes. Otherwise, with no account or with social unused, the lookup starts
			// directly. A logged-in account with a matching ID and UseSocial already on needs no
			// action.
			if (PlayerAccount.IsLoggedIn && PlayerAccount.PlayerSocialID != UserID)
			{
				var buttons = new UIDialog.OnButtonClick[]
				{
					OnSocialLoginWarningYes,
					OnSocialLoginWarningNo,
				};
				
				if (CurrentPlatform == SocialPlatform.GameCenter)
				{
					UIPopup.instance.Show(UIPopup.PopupType.GAMECENTER_OVERRIDE, buttons);
				}
				
				if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
				{
					UIPopup.instance.Show(UIPopup.PopupType.GAMESERVICES_OVERRIDE, buttons);
				}
			}
			else if (!PlayerAccount.IsLoggedIn || !PlayerAccount.UseSocial)
			{
				OnSocialLoginWarningYes();
			}
		}
	}

	/// <summary>
	/// Clearing UseSocial stops OnApplicationPause from retrying Game Center login on resume. With
	/// no account yet, startup falls back to device UUID login.
	/// </summary>
	void OnLoginFailed()
	{
		Debug.Log("Failed to authenticate in social services");
		
		if (UIPopup.instance.CurrentPopupType == UIPopup.PopupType.CONNECTING_GAMECENTER ||
		    UIPopup.instance.CurrentPopupType == UIPopup.PopupType.CONNECTING_GAMESERVICES)
		{
			UIPopup.instance.Hide();
		}
		
		PlayerAccount.UseSocial = false;
		
		if (IsProperStateForSocial && !PlayerAccount.IsLoggedIn) {
			ConnectingDBState.instance.LoginByDeviceUUID();
		}
	}

	/// <summary>
	/// Silently ignored when not authenticated. The report callback is null, so success or failure
	/// is never observed. A type outside the three cases reports nothing but is still logged.
	/// </summary>
	public void ReportScore(LeaderboardType type, long score)
	{
		if (!IsLoggedIn)
		{
			return;
		}

		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			switch (type)
			{
				case LeaderboardType.ExperienceEarned:
					Social.ReportScore(score, "GAMECENTER_LEADERBOARD_EXP_ID", null);
					break;
				case LeaderboardType.MatchesWon:
					Social.ReportScore(score, "GAMECENTER_LEADERBOARD_WON_ID", null);
					break;
				case LeaderboardType.TotalKills:
					Social.ReportScore(score, "GAMECENTER_LEADERBOARD_KILLS_ID", null);
					break;
			}
			
			Debug.Log("Score reported for " + type + ": " + score);
		}
		else if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			switch (type)
			{
				case LeaderboardType.ExperienceEarned:
					Social.ReportScore(score, "GAMESERVICES_LEADERBOARD_EXP_ID", null);
					break;
				case LeaderboardType.MatchesWon:
					Social.ReportScore(score, "GAMESERVICES_LEADERBOARD_WON_ID", null);
					break;
				case LeaderboardType.TotalKills:
					Social.ReportScore(score, "GAMESERVICES_LEADERBOARD_KILLS_ID", null);
					break;
			}

			Debug.Log("Score reported for " + type + ": " + score);
		}
	}
	
	public void ShowLeaderboardsUI()
	{
		if (CurrentPlatform == SocialPlatform.GameCenter ||
		    CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			Social.ShowLeaderboardUI();
			Debug.Log("Leaderboard UI shown!");
		}
	}

	/// <summary>
	/// The achievements UI opens only when the server account is bound to the same social ID that
	/// is currently authenticated.
	/// </summary>
	public void ShowAchievementsUI()
	{
		if (CurrentPlatform == SocialPlatform.GameCenter ||
		    CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			if (PlayerAccount.IsLoggedIn && PlayerAccount.PlayerSocialID == UserID)
			{
				Social.ShowAchievementsUI();
				Debug.Log("Achievements UI shown!");
			}
		}
	}
	
	/// <summary>
	/// The second button is null, so it triggers no action. PlayerAccount.ShowPopupLevelUp is
	/// cleared once the popup is shown.
	/// </summary>
	public void ShowOnLevelUpLoginPopup()
	{
		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			var buttons = new UIDialog.OnButtonClick[]
			{
				OnSocialGotoAfterLevelUp,
				null,
			};

			UIPopup.instance.Show(UIPopup.PopupType.GAMECENTER_LOGIN_LEVELUP, buttons);
			PlayerAccount.ShowPopupLevelUp = false;
		}

		if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			var buttons = new UIDialog.OnButtonClick[]
			{
				OnSocialGotoAfterLevelUp,
				null,
			};
			
			UIPopup.instance.Show(UIPopup.PopupType.GAMESERVICES_LOGIN_LEVELUP, buttons);
			PlayerAccount.ShowPopupLevelUp = false;
		}
	}

	/// <summary>
	/// Setting UseSocial lets OnApplicationPause retry Game Center login when the player returns
	/// from the dashboard. On Google Play Games, Login is called directly.
	/// </summary>
	void OnSocialGotoAfterLevelUp()
	{
		PlayerAccount.UseSocial = true;

		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			// Game Center/General iOS way of opening the dashboard
			Application.OpenURL("gamecenter:");
		}

		if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			Login();
		}
	}

	/// <summary>
	/// On Android, PlayGamesPlatform.Activate makes Unity's Social API route to Google Play Games,
	/// so Social.localUser calls elsewhere hit that service. The Twitter plugin is initialised on
	/// every platform.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CurrentPlatform = SocialPlatform.GameCenter;
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			CurrentPlatform = SocialPlatform.GooglePlayGameServices;
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
			GooglePlayGames.PlayGamesPlatform.Activate();
		}
		
		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET", "twitterplugin");
	}

	#endregion

	#region DATABASE

	/// <summary>
	/// UserID is read now, when the coroutine starts, and captured by the lookup task.
	/// </summary>
	public void CheckIfUserGameCenterIDExists()
	{
		StartCoroutine(CheckIfUserGameCenterIDExists(UserID));
	}

	public void CheckIfUserGameServicesIDExists()
	{
		StartCoroutine(CheckIfUserGameServicesIDExists(UserID));
	}
	
	/// <summary>
	/// Does nothing while ServiceManager.User is null. Three cases follow: an empty stored ID is
	/// saved to the server; a different stored ID (stored "A", id "B") raises the conflict popup;
	/// an equal ID only records the authenticated UserID locally.
	/// </summary>
	public void SetUserSocialID(string id)
	{
		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			if (ServiceManager.User != null)
			{
				if (ServiceManager.User.GameCenterId.IsEmptyOrNull())
				{
					SetGameCenterID(id);
				}
				else if (ServiceManager.User.GameCenterId != id)
				{
					DisplayConflictPopup();
				}
				else
				{
					PlayerAccount.PlayerSocialID = PersistentSingleton<SocialManager>.instance.UserID;
				}
			}
		}
		
		if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			if (ServiceManager.User != null)
			{
				if (ServiceManager.User.GooglePlayId.IsEmptyOrNull())
				{
					SetGameServicesID(id);
				}
				else if (ServiceManager.User.GooglePlayId != id)
				{
					DisplayConflictPopup();
				}
				else
				{
					PlayerAccount.PlayerSocialID = PersistentSingleton<SocialManager>.instance.UserID;
				}
			}
		}
	}

	/// <summary>
	/// True only when a user is loaded, its stored ID for the current platform is non-empty, and it
	/// differs from id. Any other platform gives false.
	/// </summary>
	public bool IsSocialIDConflicting(string id)
	{
		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			return ((ServiceManager.User != null) &&
				(!ServiceManager.User.GameCenterId.IsEmptyOrNull()) &&
				(ServiceManager.User.GameCenterId != id));
		}
		
		if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			return ((ServiceManager.User != null) &&
				(!ServiceManager.User.GooglePlayId.IsEmptyOrNull()) &&
				(ServiceManager.User.GooglePlayId != id));
		}

		return false;
	}

	/// <summary>
	/// The local user is updated first. The queued task reads UserId and GameCenterId from
	/// ServiceManager.User when it runs, not when it is queued.
	/// </summary>
	public void SetGameCenterID(string id)
	{
		Debug.Log("Updating player's GameCenter ID");
		
		ServiceManager.User.GameCenterId = id;
		
		AsyncTask updateIDTask = new AsyncTask();
		
		updateIDTask.TaskMethod = delegate
		{
			return PersistentSingleton<ServiceManager>.instance.UserService.SetGameCenterId(ServiceManager.User.UserId, ServiceManager.User.GameCenterId);
		};
		
		updateIDTask.Callback = SetSocialIDCallback;
		PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(updateIDTask);
	}
	
	/// <summary>
	/// Same flow as SetGameCenterID, but writes GooglePlayId through SetGooglePlayId.
	/// </summary>
	public void SetGameServicesID(string id)
	{
		Debug.Log("Updating player's GameServices ID");
		
		ServiceManager.User.GooglePlayId = id;
		
		AsyncTask updateIDTask = new AsyncTask();
		
		updateIDTask.TaskMethod = delegate
		{
			return PersistentSingleton<ServiceManager>.instance.UserService.SetGooglePlayId(ServiceManager.User.UserId, ServiceManager.User.GooglePlayId);
		};
		
		updateIDTask.Callback = SetSocialIDCallback;
		PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(updateIDTask);
	}
	
	/// <summary>
	/// Success is recognised by the task result being a User. The popup is hidden either way,
	/// closing the CONNECTING_DB popup that the ID lookup showed.
	/// </summary>
	public void SetSocialIDCallback(object obj, AsyncTask task)
	{
		User newUser = obj as User;
		
		if (newUser != null)
		{
			PlayerAccount.PlayerSocialID = PersistentSingleton<SocialManager>.instance.UserID;
			Debug.Log("Updated player's social ID");
		}
		else
		{
			Debug.Log("Couldn't update player's social ID!");
		}
		
		UIPopup.instance.Hide();
	}

	/// <summary>
	/// Shows CONNECTING_DB and waits 0.1 s before queueing the lookup. The closure captures
	/// gameCenterId, and the result goes to UserSocialIDExistsCallback.
	/// </summary>
	IEnumerator CheckIfUserGameCenterIDExists(string gameCenterId)
	{
		Debug.Log("Checking if GameCenter ID exists...");

		UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
		yield return new WaitForSeconds(0.1f);
		
		AsyncTask task = new AsyncTask();
		
		task.TaskMethod = delegate
		{
			return PersistentSingleton<ServiceManager>.instance.UserService.
				IsGameCenterIDExist(gameCenterId);
		};
		
		task.Callback = UserSocialIDExistsCallback;
		PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
	}
	
	IEnumerator CheckIfUserGameServicesIDExists(string gameServicesId)
	{
		Debug.Log("Checking if GameServices ID exists...");

		UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
		yield return new WaitForSeconds(0.1f);
		
		AsyncTask task = new AsyncTask();
		
		task.TaskMethod = delegate
		{
			return PersistentSingleton<ServiceManager>.instance.UserService.
				IsGooglePlayIdExist(gameServicesId);
		};
		
		task.Callback = UserSocialIDExistsCallback;
		PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
	}

	/// <summary>
	/// A null result means the request failed: the popup is hidden, and if no account is logged in,
	/// the connection is reported as failed.
	/// </summary>
	void UserSocialIDExistsCallback(object obj, AsyncTask task)
	{
		if (obj == null)
		{
			UIPopup.instance.Hide();

			if (!PlayerAccount.IsLoggedIn)
			{
				ConnectingDBState.instance.ConnectionFailed();
			}

			return;
		}
		
		// Any other result is cast to bool. If the ID is unknown, a logged-in account saves it,
		// while with no account the device UUID is checked next. If the ID is known, a logged-in
		// account with a different stored ID is recovered, no account logs in by social ID, and
		// otherwise the popup is just hidden.
		bool exists = (bool)obj;

		if (!exists)
		{
			if (PlayerAccount.IsLoggedIn)
			{
				Debug.Log("Social ID not found in DB, saving...");
				SetUserSocialID(UserID);
			}
			else if (IsProperStateForSocial)
			{
				Debug.Log("Social ID not found in DB!");
				StartCoroutine(CheckIfUserUUIDExists(PlayerAccount.PlayerUUID));
			}
		}
		else if (IsProperStateForSocial)
		{
			if (PlayerAccount.IsLoggedIn && PlayerAccount.PlayerSocialID != UserID)
			{
				Debug.Log("Recovering account by social ID...");
				PlayerAccount.RecoverAccount();
			}
			else if (!PlayerAccount.IsLoggedIn)
			{
				Debug.Log("Social ID found in DB, logging in...");
				ConnectingDBState.instance.LoginBySocialID();
			}
			else
			{
				UIPopup.instance.Hide();
			}
		}
	}
	#endregion

	#region OTHER STUFF

	/// <summary>
	/// OK resets the local account. Retry logs out, signs out of Play Games and returns to the
	/// ConnectingDB state, so the flow starts again.
	/// </summary>
	public void DisplayConflictPopup()
	{
		var buttons = new UIDialog.OnButtonClick[]
		{
			OnConflictPopupOK,
			OnConflictPopupRetry,
		};

		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			UIPopup.instance.Show(UIPopup.PopupType.GAMECENTER_ACCOUNT_CONFLICT, buttons);
		}
		else if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
		{
			UIPopup.instance.Show(UIPopup.PopupType.GAMESERVICES_ACCOUNT_CONFLICT, buttons);
		}
	}
	
	void OnConflictPopupOK()
	{
		PlayerAccount.ResetAccount();
	}
	
	void OnConflictPopupRetry()
	{
		PlayerAccount.Logout();
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		GameStateManager.GoToState(GameStateType.ConnectingDB, true);
	}
	
	/// <summary>
	/// The service takes a list, so the single UUID is wrapped in a one-element list.
	/// </summary>
	IEnumerator CheckIfUserUUIDExists(string uuid)
	{
		Debug.Log("Checking if UUID exists...");
		yield return new WaitForSeconds(0.1f);
		
		AsyncTask task = new AsyncTask();
		var uuidList = new List<string>();
		uuidList.Add(uuid);

		task.TaskMethod = delegate
		{
			return PersistentSingleton<ServiceManager>.instance.UserService.IsUserDeviceIDExist(uuidList);
		};
		
		task.Callback = UserUUIDExistsCallback;
		PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
	}

	/// <summary>
	/// Null means the request failed. An unknown UUID creates a new user carrying the social ID,
	/// and a known one logs in as that existing device account.
	/// </summary>
	void UserUUIDExistsCallback(object obj, AsyncTask task)
	{
		if (obj == null)
		{
			ConnectingDBState.instance.ConnectionFailed();
			return;
		}
		
		bool exists = (bool)obj;
		
		if (!exists)
		{
			Debug.Log("UUID not found in DB, creating user with social ID...");
			ConnectingDBState.instance.CreateUserWithSocialID();
		}
		else
		{
			Debug.Log("UUID found in DB, logging in by UUID...");
			ConnectingDBState.instance.LoginByDeviceUUID();
		}
	}

	/// <summary>
	/// On resume under Game Center, outside the editors, Login is retried when social use is on.
	/// Resume also ends any pending share and hides its loading dialog.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (CurrentPlatform == SocialPlatform.GameCenter)
		{
			if (!pause && PlayerAccount.UseSocial && (Application.platform != RuntimePlatform.WindowsEditor) && (Application.platform != RuntimePlatform.OSXEditor))
			{
				Login();
			}
		}
		
		if (!pause && isSharing)
		{
			isSharing = false;
			UIDialog.instance.Hide();
		}
	}
	
	/// <summary>
	/// True only in the ConnectingDB, Login or MainMenu states while not in offline mode; each
	/// login and lookup step checks it before changing account state.
	/// </summary>
	public bool IsProperStateForSocial
	{
		get
		{
			return ( 
			        ( (GameStateManager.Current.Type == GameStateType.ConnectingDB)  ||
			         (GameStateManager.Current.Type == GameStateType.Login)          ||
			         (GameStateManager.Current.Type == GameStateType.MainMenu) )     &&
			        (!NetworkManager.isOfflineMode));
		}
	}

	/// <summary>
	/// resetAskForReview runs before every askForReview call, and the prompt title and message come
	/// from localization.
	/// </summary>
	public void ShowRateAppPopup()
	{
		EtceteraAndroid.resetAskForReview();
		EtceteraAndroid.askForReview(2, 0, 96,
		                             LanguageManager.GetLocalizedString (LocalizationKey.DO_YOU_LIKE_GAME),
		                             LanguageManager.GetLocalizedString (LocalizationKey.PLEASE_REVIEW),
		                             false);
	}
	#endregion

	#endregion
	
	#region SHARING
	
	public void Share(SharingPlatform platform, SharingSubject subject)
	{
		StartCoroutine(Share_Coroutine(platform, subject));
	}
	
	/// <summary>
	/// RevealItems runs before the capture so the revealed items appear in the screenshot.
	/// ReadPixels must come after WaitForEndOfFrame, once the frame has been rendered. The extra
	/// yield then waits one more frame before scaling and encoding.
	/// </summary>
	IEnumerator Share_Coroutine(SharingPlatform platform, SharingSubject subject)
	{
		// Manually reveal the items in the Rewards popup
		// because the popup is behind the collector window
		if (subject == SharingSubject.Rewards)
		{
			UIRewardDialog.instance.RevealItems();
		}

		// Get a texture of the current screen
		yield return new WaitForEndOfFrame();
			
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		
		yield return 0;

		// Wide screens are scaled to 1000 px wide, keeping the aspect ratio: 1920x1080 gives 1000
		// x (int)562.5 = 562. Widths of 1000 or less are left unchanged.
		if (Screen.width > 1000)
		{
			TextureScale.Bilinear(texture, 1000, (int)(1000f * Screen.height / Screen.width));
		}

		// Encode the screenshot in binary to pass to the specific platform provider
		byte[] bytes = texture.EncodeToJPG();
		
		// The JPG bytes are already encoded, so the texture can be released before posting.
		DestroyObject(texture);
		
		// The loading dialog is shown now only if no login UI will appear: Facebook must already
		// have a session and publish permission, and Twitter only a session.
		if (((platform == SharingPlatform.Facebook) && IsFacebookLoggedIn() && authorizedForPublish) ||
		    ((platform == SharingPlatform.Twitter) && IsTwitterLoggedIn()))
		{
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHARING),
			                       UIDialog.DialogType.LOADING);
		}

		sharingSubject = subject;

		// Call the posting service
		if (platform == SharingPlatform.Facebook)
		{
			FacebookLogin();
			
			// Polls every 0.1 s until OnFacebookLoggedIn or OnFacebookReauthorized sets the flag;
			// if publish permission was already granted, the flag is still true from that earlier
			// login.
			while(!facebookLocalLoggedIn)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			isSharing = true;
			
			switch (subject)
			{
				case SharingSubject.Rewards:
					Facebook.instance.postImage(
					                            bytes, LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_REWARDS), OnFacebookShared);
					break;
				case SharingSubject.Scores:
					Facebook.instance.postImage(
					                            bytes, LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_SCORES), OnFacebookShared);
					break;
				case SharingSubject.Profile:
					Facebook.instance.postImage(
					                            bytes, LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_PROFILE), OnFacebookShared);
					break;
			}
		}
		else if (platform == SharingPlatform.Twitter)
		{
			TwitterLogin();
			
			while(!twitterLocalLoggedIn)
			{
				yield return new WaitForSeconds(0.1f);
			}

			isSharing = true;
			
			// Both handlers are subscribed before posting, and whichever fires removes both, so
			// each post leaves no subscriptions behind.
			TwitterManager.requestDidFinishEvent += OnTwitterShareSuccess;
			TwitterManager.requestDidFailEvent += OnTwitterShareFailed;
			
			switch (subject)
			{
				case SharingSubject.Rewards:
					TwitterAndroid.postStatusUpdate(LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_REWARDS), bytes);
					break;
				case SharingSubject.Scores:
					TwitterAndroid.postStatusUpdate(LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_SCORES), bytes);
					break;
				case SharingSubject.Profile:
					TwitterAndroid.postStatusUpdate(LanguageManager.GetLocalizedString(LocalizationKey.SEE_MY_PROFILE), bytes);
					break;
			}
		}
	}
	#endregion

	#region FACEBOOK

	/// <summary>
	/// A non-null error shows the retry dialog. Otherwise sharingSubject selects the success
	/// message.
	/// </summary>
	private void OnFacebookShared(string error, object result)
	{
		isSharing = false;

		if (error != null)
		{
			Debug.LogError(error);

			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.ERROR_TRYAGAIN),
			                       UIDialog.DialogType.OK);
		}
		else
		{
			Debug.Log(result);

			switch (sharingSubject)
			{
			case SharingSubject.Rewards:
				UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.REWARDS_SHARED),
				                       UIDialog.DialogType.OK);
				break;
			case SharingSubject.Scores:
				UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SCORES_SHARED),
				                       UIDialog.DialogType.OK);
				break;
			case SharingSubject.Profile:
				UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.PROFILE_SHARED),
				                       UIDialog.DialogType.OK);
				break;
			}
		}
	}

	/// <summary>
	/// Both dialog events are subscribed, and each handler removes both, so a single outcome clears
	/// them.
	/// </summary>
	public void FacebookInviteFriends()
	{
		var dict = new System.Collections.Generic.Dictionary<string,string>
		{
			{ "title", LanguageManager.GetLocalizedString(LocalizationKey.FACEBOOK_INVITE_TITLE) },
			{ "message", LanguageManager.GetLocalizedString(LocalizationKey.FACEBOOK_INVITE_TITLE) },
		};
		
		FacebookManager.dialogCompletedWithUrlEvent += OnFacebookInviteFriendsSuccess;
		FacebookManager.dialogFailedEvent += OnFacebookInviteFriendsFailed;
		FacebookAndroid.showDialog("apprequests", dict);
	}
	
	private void OnFacebookInviteFriendsSuccess(string url)
	{
		FacebookManager.dialogCompletedWithUrlEvent -= OnFacebookInviteFriendsSuccess;
		FacebookManager.dialogFailedEvent -= OnFacebookInviteFriendsFailed;

		UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.FRIENDS_INVITED),
		                       UIDialog.DialogType.OK);
	}
	
	/// <summary>
	/// Only a non-null error with a non-empty message shows the retry dialog; otherwise the failure
	/// is silent.
	/// </summary>
	private void OnFacebookInviteFriendsFailed(P31Error error)
	{
		FacebookManager.dialogCompletedWithUrlEvent -= OnFacebookInviteFriendsSuccess;
		FacebookManager.dialogFailedEvent -= OnFacebookInviteFriendsFailed;
		
		if ((error != null) && (!error.message.IsEmptyOrNull()))
		{
			Debug.LogError(error);
			
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.ERROR_TRYAGAIN),
			                       UIDialog.DialogType.OK);
		}
	}
	
	public bool IsFacebookLoggedIn()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	/// <summary>
	/// Returns early, leaving facebookLocalLoggedIn untouched, once publish permission has been
	/// granted. An open session is reauthorized with publish permissions; with no session, the user
	/// logs in with them. Either success handler sets both flags.
	/// </summary>
	public void FacebookLogin()
	{
		if (authorizedForPublish)
		{
			return;
		}

		facebookLocalLoggedIn = false;
		
		if (IsFacebookLoggedIn())
		{
			FacebookLogin_reauthorizeWithPublishPermissions();
		}
		else
		{
			FacebookLogin_loginWithPublishPermissions();
		}
	}
	
	/// <summary>
	/// The success handler is subscribed before the request so its event cannot be missed. No
	/// failure event is handled here.
	/// </summary>
	void FacebookLogin_reauthorizeWithPublishPermissions()
	{
		FacebookManager.reauthorizationSucceededEvent += OnFacebookReauthorized;
		
		string[] permissions = new string[2];
		permissions[0] = "publish_actions";
		permissions[1] = "publish_stream";
		
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions,
		                                                  FacebookSessionDefaultAudience.Friends);
	}
	
	void FacebookLogin_loginWithPublishPermissions()
	{
		FacebookManager.sessionOpenedEvent += OnFacebookLoggedIn;
		
		string[] permissions = new string[2];
		permissions[0] = "publish_actions";
		permissions[1] = "publish_stream";
		
		FacebookAndroid.loginWithPublishPermissions(permissions);
	}
	
	void OnFacebookReauthorized()
	{
		FacebookManager.reauthorizationSucceededEvent -= OnFacebookReauthorized;
		
		facebookLocalLoggedIn = true;
		authorizedForPublish = true;
	}
	
	void OnFacebookLoggedIn()
	{
		FacebookManager.sessionOpenedEvent -= OnFacebookLoggedIn;
		
		facebookLocalLoggedIn = true;
		authorizedForPublish = true;
	}
	
	#endregion
	
	#region TWITTER
	
	/// <summary>
	/// Unsubscribes both Twitter events, clears isSharing, and shows the success message for the
	/// saved sharingSubject.
	/// </summary>
	void OnTwitterShareSuccess(object result)
	{
		TwitterManager.requestDidFinishEvent -= OnTwitterShareSuccess;
		TwitterManager.requestDidFailEvent -= OnTwitterShareFailed;

		isSharing = false;

		Debug.Log(result);

		switch (sharingSubject)
		{
		case SharingSubject.Rewards:
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.REWARDS_SHARED),
			                       UIDialog.DialogType.OK);
			break;
		case SharingSubject.Scores:
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SCORES_SHARED),
			                       UIDialog.DialogType.OK);
			break;
		case SharingSubject.Profile:
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.PROFILE_SHARED),
			                       UIDialog.DialogType.OK);
			break;
		}
	}
	
	/// <summary>
	/// A null error only clears the sharing state; a non-null one is logged and shows the retry
	/// dialog.
	/// </summary>
	void OnTwitterShareFailed(string error)
	{
		TwitterManager.requestDidFinishEvent -= OnTwitterShareSuccess;
		TwitterManager.requestDidFailEvent -= OnTwitterShareFailed;

		isSharing = false;

		if (error != null)
		{
			Debug.LogError(error);
			
			UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.ERROR_TRYAGAIN),
			                       UIDialog.DialogType.OK);
		}
	}
	
	public bool IsTwitterLoggedIn()
	{
		return TwitterAndroid.isLoggedIn();
	}
	
	/// <summary>
	/// With an existing session, the flag is set at once so the polling loop in Share_Coroutine
	/// ends immediately; otherwise it waits for OnTwitterLoggedIn.
	/// </summary>
	public void TwitterLogin()
	{
		twitterLocalLoggedIn = false;
		
		if (!IsTwitterLoggedIn())
		{
			TwitterLogin_login();
		}
		else
		{
			twitterLocalLoggedIn = true;
		}
	}
	
	void TwitterLogin_login()
	{
		TwitterManager.loginSucceededEvent += OnTwitterLoggedIn;
		TwitterAndroid.showLoginDialog(false);
	}

	/// <summary>
	/// Unsubscribes itself so repeated logins don't stack handlers, then releases the share
	/// coroutine's polling loop.
	/// </summary>
	private void OnTwitterLoggedIn(string username)
	{
		TwitterManager.loginSucceededEvent -= OnTwitterLoggedIn;
		
		twitterLocalLoggedIn = true;
	}

	#endregion
}
