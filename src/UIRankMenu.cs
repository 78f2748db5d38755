/*
 * Leaderboard menu with two tabs. The first lists the top players of one selected rank, fetched
 * from the scoreboard service and cached per rank. The second lists the local player together with
 * friend contacts, ordered by rank. Arrow buttons move the selected rank between MaxRank and
 * MinRank. DisplayRank either shows a cached list or starts a request, allowing only one request
 * at a time. OnUserProfilesRecieve stores the result and starts a coroutine that marks the cache
 * entry stale after TimeToUpdateRankInSeconds. Rows are pooled children of the scroll panel: all
 * are hidden before each refill, new ones are added only when more are needed, and the count is
 * capped at RankScrollListItemLimit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;

public class UIRankMenu : UIMenu
{   
	/// <summary>
	/// Cache entry for one rank. ReadyToUpdate stays false while the profiles are fresh. The
	/// AllowUpdateRanks coroutine sets it to true, and after that DisplayRank fetches the rank
	/// again instead of using the cache.
	/// </summary>
	class UpdatedProfiles
	{
		public bool ReadyToUpdate;
		public List<UserProfileDTO> Profiles;

		public UpdatedProfiles(List<UserProfileDTO> profiles)
		{
			ReadyToUpdate = false;
			Profiles = profiles;
		}
	}

	public TopRankListItem TopRankListItemPrefab;
	public GameObject Preloader;
	public dfLabel MessageLabel;
	public dfScrollPanel TopRankScrollPanel;
	public dfControl First;
	public dfControl Previous;
	public dfControl Last;
	public dfControl Next;
	public dfControl Exit;
	public dfLabel DescriptionLabel;
	public dfTextureSprite NavigationHeaderAvatarSprite;
	public dfButton DefaultTopRanksButton;
	public dfButton PositionWithFriendsButton;
	public dfTabstrip FriendsDisplayPanel;

	public float TimeToUpdateRankInSeconds = 80.0f;
	/// <summary>
	/// By default the row cap equals the contact limit of XmppClient, so the friends list fits.
	/// </summary>
	public int RankScrollListItemLimit = XmppClient.MaxNumberOfContacts;

	/// <summary>
	/// True while a scoreboard request is outstanding. DisplayRank ignores calls during that time,
	/// so arrow clicks leave the selected rank unchanged.
	/// </summary>
	private bool _isGettingData;
	private int _currentlySelectedRank = -1;
	/// <summary>
	/// Keyed by rank number; entries are added on the first response or failure for a rank and are
	/// never removed.
	/// </summary>
	private Dictionary<int, UpdatedProfiles> _allRankData;
	private List<UserProfileDTO> _currentUsersList = new List<UserProfileDTO>();
	/// <summary>
	/// Set once, when contacts arrive, and never reset.
	/// </summary>
	private bool _contactsDownloaded;

	protected override void Awake()
	{
		base.Awake();

		First.Click += OnFirstClick;
		Previous.Click += OnPreviousClick;
		Last.Click += OnLastClick;
		Next.Click += OnNextClick;
		Exit.Click += OnExitClick;
		_allRankData = new Dictionary<int, UpdatedProfiles>();
		Preloader.SetActive(true);
		
		// The menu opens on MaxRank, which the arrow handlers treat as the first rank.
		_currentlySelectedRank = UserProfile.MaxRank;
		SetupDescriptionRank(_currentlySelectedRank);
	}

	protected override void Start()
	{
		base.Start();
		// The subscription made here is removed in OnDestroy. The null check there covers the case
		// where the singleton no longer exists.
		PersistentSingleton<XmppClient>.instance.OnUserProfilesSetup += OnAllUserProfilesSetup;
	}
	private void OnDestroy()
	{
		if (PersistentSingleton<XmppClient>.instance != null)
		{
			PersistentSingleton<XmppClient>.instance.OnUserProfilesSetup -= OnAllUserProfilesSetup;
		}
	}

	/// <summary>
	/// Rebuilds the friends list when contacts arrive, but only if the friends tab (index 1) is
	/// selected. Otherwise the flag is enough for the next visit.
	/// </summary>
	private void OnAllUserProfilesSetup(List<XmppContact> contacts)
	{
		_contactsDownloaded = true;
		if (FriendsDisplayPanel.SelectedIndex == 1)
		{
			OnCompareWithFriends(null, null);
		}
	}

	/// <summary>
	/// DisplayNavigationArrows only shows arrows, relying on OnCompareWithFriends having hidden
	/// them. At MaxRank no left arrows appear; at a rank strictly between the bounds both pairs
	/// appear.
	/// </summary>
	public void OnDefaultTopRank(dfControl control, dfMouseEventArgs mouseEvent)
	{
		DisplayNavigationArrows(_currentlySelectedRank);
		DisplayRank(_currentlySelectedRank);
	}

	private void DisplayNavigationArrows(int rank)
	{
		if (rank > UserProfile.MaxRank)
		{
			ShowLeftArrows();
		}
		if (rank < UserProfile.MinRank)
		{
			ShowRightArrows();
		}
	}

	public void OnCompareWithFriends(dfControl control, dfMouseEventArgs mouseEvent)
	{
		ShowPreloader();
		HideNavigationArrows();
		HideRankItems();
		SetDescription(LanguageManager.GetLocalizedString(LocalizationKey.YOUR_RANK_WITH_FRIENDS));
		SetupNavigationAvatar(AvatarManager.instance.DefaultAvatar.Texture);
		// Only the loading state is shown until contacts arrive; OnAllUserProfilesSetup then
		// completes the view.
		if (!_contactsDownloaded)
		{
			return;
		}
		SetupRankPositionListWithFriends(PersistentSingleton<XmppClient>.instance.Contacts.Values.ToList());
	}

	private void HideNavigationArrows()
	{
		HideLeftArrows();
		HideRightArrows();
	}

	private void SetDescription(string text)
	{
		DescriptionLabel.Text = text;

	}

	/// <summary>
	/// Marks the given entry stale after the delay. The entry is captured by reference, so a later
	/// replacement of its Profiles still gets flagged.
	/// </summary>
	private IEnumerator AllowUpdateRanks(UpdatedProfiles profileListToUpdate)
	{
		yield return new WaitForSeconds(TimeToUpdateRankInSeconds);
		profileListToUpdate.ReadyToUpdate = true;
	}

	private void SetupDescriptionRank(int currentlySelectedRank)
	{
		DescriptionLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.FIRST_TO_ACHIEVE_RANK) + " " + currentlySelectedRank;
	}

	private void OnExitClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		UIMainMenu.instance.Navigation.GoBack();
	}

	public override void Show()
	{
		base.Show();
		// Reloads the selected rank only when the top-rank tab is active. The friends tab keeps
		// its rows.
		if (FriendsDisplayPanel.SelectedIndex == 0)
		{
			DisplayRank(_currentlySelectedRank);
		}
	}

	private void OnNextClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		// CorrectRank keeps the next rank between MaxRank and MinRank; DisplayRank selects it
		// unless a request is still pending.
		DisplayRank(CorrectRank(_currentlySelectedRank + 1));

		// _currentlySelectedRank has already been updated by DisplayRank. If a request was
		// pending, it still holds the old rank, and the arrows follow that old rank.
		if (_currentlySelectedRank >= UserProfile.MinRank)
		{
			HideRightArrows();
		}
		if (_currentlySelectedRank > UserProfile.MaxRank)
		{
			ShowLeftArrows();			
		}
		// Moving through ranks switches the tab strip back to the top-rank tab.
		FriendsDisplayPanel.SelectedIndex = 0;
	}

	private void OnLastClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		DisplayRank(UserProfile.MinRank);
		HideRightArrows();
		ShowLeftArrows();
		FriendsDisplayPanel.SelectedIndex = 0;
	}

	private void OnPreviousClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		DisplayRank(CorrectRank(_currentlySelectedRank - 1));

		if (_currentlySelectedRank <= UserProfile.MaxRank)
		{
			HideLeftArrows();
		}
		if (_currentlySelectedRank < UserProfile.MinRank)
		{
			ShowRightArrows();			
		}
		FriendsDisplayPanel.SelectedIndex = 0;
	}

	private void OnFirstClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		DisplayRank(UserProfile.MaxRank);
		HideLeftArrows();
		ShowRightArrows();
		FriendsDisplayPanel.SelectedIndex = 0;
	}

	private void ShowLeftArrows()
	{
		First.Show();
		Previous.Show();
	}

	private void ShowRightArrows()
	{
		Last.Show();
		Next.Show();
	}

	private void HideRightArrows()
	{
		Last.Hide();
		Next.Hide();
	}

	private void HideLeftArrows()
	{
		First.Hide();
		Previous.Hide();
	}

	/// <summary>
	/// Clamps the rank into the range MaxRank to MinRank. For example, MinRank + 1 becomes MinRank
	/// and MaxRank - 1 becomes MaxRank.
	/// </summary>
	private int CorrectRank(int rank)
	{
		// Keep selected rank within the rank boundaries.
		return Mathf.Max(Mathf.Min(rank, UserProfile.MinRank), UserProfile.MaxRank);
	}

	private void DisplayRank(int rank)
	{
		// While a request is pending, the call is dropped and nothing on screen changes.
		if (_isGettingData)
		{
			return;
		}
		TopRankScrollPanel.ScrollPosition = Vector2.zero;
		_currentlySelectedRank = rank;
		SetupDescriptionRank(rank);
		SetupNavigationAvatar(AvatarManager.instance.GetAvatarByRank(rank).Texture);
		ShowPreloader();
		HideRankItems();
		// A cached entry that is not stale is shown at once, with no request. This includes an
		// empty entry left by a failed request, which shows no rows.
		if (_allRankData.ContainsKey(rank) && !_allRankData[rank].ReadyToUpdate)
		{			
			InitializeRankItems(_allRankData[rank].Profiles);
			_isGettingData = false;
			HidePreloader();
			return;
		}
		// The response handler writes to the cache under _currentlySelectedRank. That value cannot
		// change before the response arrives, because DisplayRank returns early while
		// _isGettingData is true.
		ServiceManager.instance.Optimal(() => ServiceManager.instance.ScoreBoardService.GetScoreboardTopByRank(rank), OnUserProfilesRecieve, null);
		_isGettingData = true;
	}

	private void ShowPreloader()
	{
		Preloader.SetActive(true);
	}

	private void SetupNavigationAvatar(Texture2D texture)
	{
		NavigationHeaderAvatarSprite.Texture = texture;
	}

	private void OnUserProfilesRecieve(object retObject, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
	{
		_isGettingData = false;

	    // On a null result, an empty entry with its own timer is cached, so this rank is not
	    // requested again until that entry goes stale.
	    if (retObject == null)
		{
			if (!_allRankData.ContainsKey(_currentlySelectedRank))
			{
				_allRankData.Add(_currentlySelectedRank, new UpdatedProfiles(new List<UserProfileDTO>()));
				StartCoroutine(AllowUpdateRanks(_allRankData[_currentlySelectedRank]));
			}
			DisplayErrorMessage();
            return;
        }
	    
		HideErrorMessage();
		HidePreloader();
		List<UserProfileDTO> userProfilesList = (List<UserProfileDTO>)retObject;

		if (!_allRankData.ContainsKey(_currentlySelectedRank))
		{
			_allRankData.Add(_currentlySelectedRank, new UpdatedProfiles(userProfilesList));
		}
		else
		{			
			// Data already cached takes the new profiles and its refresh timer is reset.
			_allRankData[_currentlySelectedRank].Profiles = userProfilesList;
			_allRankData[_currentlySelectedRank].ReadyToUpdate = false;
		}
		StartCoroutine(AllowUpdateRanks(_allRankData[_currentlySelectedRank]));
		
		// Rows are added before they are filled, because InitializeRankItems indexes the scroll
		// panel's existing children.
		AddEmptyRankItems(userProfilesList.Count);
		
		InitializeRankItems(userProfilesList);
	}

	private void SetupRankPositionListWithFriends(List<XmppContact> contacts)
	{
		List<UserProfileDTO> userProfilesList = new List<UserProfileDTO>();
		// The local player's row is built from the out-of-game profile, using the name from
		// PlayerAccount.
		UserProfileDTO currentUser = new UserProfileDTO
		{
			UserId = ServiceManager.OutGameUserProfile.UserId,
			AccountLevel = ServiceManager.OutGameUserProfile.AccountLevel,
			Avatar = ServiceManager.OutGameUserProfile.Avatar,
			MatchCount = ServiceManager.OutGameUserProfile.MatchCount,
			Rank = ServiceManager.OutGameUserProfile.Rank,
			TotalWins = ServiceManager.OutGameUserProfile.OverallMatchStatistics.TotalWins,
			Username = PlayerAccount.PlayerName,
		};
		HideErrorMessage();
		HidePreloader();
		userProfilesList.Add(currentUser);
		// For example, with the player at rank 2 and contacts at ranks 3, -1 and 1, the sort gives
		// 1, 2, 3, -1. Rank -1 goes last because false sorts before true. Contacts with a null
		// profile are skipped.
		if (contacts != null && (contacts.Count > 0))
		{
			userProfilesList.AddRange(contacts.Where(users => users.UserProfileDTO != null).Select(users => users.UserProfileDTO).ToList());
			// Result has the following order: blankRanks(0) xmpp contacts with ranks (in descending order) 
			//								   xmppContacts without ranks(-1)
			userProfilesList = userProfilesList.OrderBy(users => users.Rank == -1).ThenBy(users => users.Rank).ToList(); 
		}
		AddEmptyRankItems(userProfilesList.Count);
		// Passing true makes each row show the profile's own Rank instead of its position in the
		// list.
		InitializeRankItems(userProfilesList, true);
	}

	private void HideRankItems()
	{
		for (int i = 0; i < TopRankScrollPanel.Controls.Count; i++)
		{
			TopRankScrollPanel.Controls[i].Hide();
		}
		TopRankScrollPanel.Invalidate();
	}

	private void InitializeRankItems(List<UserProfileDTO> usersList, bool ranksAsItemPositions = false)
	{
		if (!ranksAsItemPositions)
		{
			_currentUsersList = usersList;
		}

		TopRankListItem topRankView = null;
		// Only the first RankScrollListItemLimit profiles get a row. Rows past usersList.Count
		// stay hidden from HideRankItems.
		for (int i = 0, count = Mathf.Min(usersList.Count, RankScrollListItemLimit); i < count; i++)
		{
			topRankView = TopRankScrollPanel.Controls[i].GetComponent<TopRankListItem>();
			// The local player's row is found by comparing UserId with the out-of-game profile.
			topRankView.Setup(usersList[i], ranksAsItemPositions ? usersList[i].Rank : i + 1, usersList[i].UserId == ServiceManager.OutGameUserProfile.UserId);
		}
	}

	private void AddEmptyRankItems(int itemsCount)
	{
		// Adds only the missing rows. For example, 30 profiles with a limit of 20 and 8 existing
		// rows adds 12. A zero or negative count adds none.
		for (int i = 0, count = Mathf.Min(itemsCount, RankScrollListItemLimit) - TopRankScrollPanel.Controls.Count; i < count; i++)
		{
			AddEmptyRankItem();
		}
	}

	private void AddEmptyRankItem()
	{
		TopRankScrollPanel.AddPrefab(TopRankListItemPrefab.gameObject);
	}

	private void DisplayErrorMessage()
	{
		HidePreloader();
		MessageLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.COULDNT_FIND_PLAYERS_WITH_RANK);
		MessageLabel.Show();
	}

	private void HideErrorMessage()
	{
		MessageLabel.Hide();
	}

	private void HidePreloader()
	{
		Preloader.SetActive(false);
	}
}
