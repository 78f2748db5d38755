/*
 * Drives the menu header bar, which switches between a player panel (name, level, XP bar, avatar,
 * reagent count) and a matchmaking panel (status text, ETA and cancel button). Awake registers the
 * static instance and the reagent-change handler. Init must run once the ServiceManager singleton
 * exists, because it subscribes to profile receipt and avatar changes and then fills in the player
 * stats. SwitchType shows the right panel and attaches the matchmaking status and cancel handlers
 * only for matchmaking mode. In that mode Update counts waitTime down once per second into the
 * labelETA string, and every frame it redraws the labels by replaying the last status through
 * OnStatusUpdate.
 */
using System.Collections.Generic;
using Assets;
using Assets._GUI._Daikon.Garments;
using Galmetec.ServerEngine.Client.Model;
using System.Linq;
using MatchmakingClient;
using QuickgameData;
using QuickgameEngine;
using UnityEngine;
using System;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Popup;
using dfTools._UIAssistant;
using Assets.ServiceEngine.ServerEngine.Client;
using Assets._GUI._Daikon.Menu;
using Assets._OutGame;
using Assets._Manager;

namespace _GUI._Daikon.Menu
{
    public class UIHeader : UIElement
    {
		/// <summary>
		/// Static handle set in Awake and cleared in OnDestroy; UIMenuNavigation reads the header's
		/// mode through it.
		/// </summary>
		public static UIHeader instance;

        /// <summary>
        /// Read by Update to decide whether the ETA countdown runs, and by the back-key handler in
        /// UIMenuNavigation to cancel matchmaking instead of navigating back.
        /// </summary>
        public UIHeaderType CurrentType;
		
		[UIResolver(typeof(UIMenuNavigation))]
		public UIMenuNavigation navigation;
        
		public dfPanel panelPlayer;

		public dfPanel panelMatchmaking;

        public dfLabel WinsLabel;

        public dfLabel GamesLabel;

        public dfLabel PlayerNameLabel;

        public dfLabel PlayerLevelLabel;

        public dfTextureSprite PlayerAvatar;

        public dfProgressBar PlayerXPProgressBar;

        public dfLabel resourceMain;

        public dfLabel labelText;

        /// <summary>
        /// ETA text, either "--:--" or mm:ss, built in Update and appended to the localized prefix
        /// by OnStatusUpdate.
        /// </summary>
        private string labelETA;

        public dfLabel labelETAText;

        public dfButton CancelMatchmakingButton;

        /// <summary>
        /// Seconds left until the next one-second tick of the countdown in Update; reset to 1 after
        /// each tick.
        /// </summary>
        private float timeleft = 1.0f;

        /// <summary>
        /// Countdown in seconds. It is taken from status updates and decremented by Update, so it
        /// can go below zero.
        /// </summary>
        private float waitTime = 0;

        /// <summary>
        /// Last status received, replayed by Update on every frame.
        /// </summary>
        private QuickgameStatus mmStatus;

        private UIMiniFriendsMenu miniFriendsMenu;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // The event is static, so OnDestroy must remove this handler or it would keep reaching
            // a destroyed header.
            UserProfile.OnReagentsChange += OnReagentsChange;
        }

        private void OnReagentsChange(int count)
        {
            RefreshReagentsValue();
        }

        private void OnDestroy()
        {
            instance = null;
            UserProfile.OnReagentsChange -= OnReagentsChange;
            // The service singleton may already be gone during teardown, hence the null check
            // before unsubscribing.
            if (PersistentSingleton<ServiceManager>.instance != null)
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= UserProfileReceived;
            AvatarManager.onAvatarChange -= SetCurrentAvatar;
            MatchmakingClient.QuickGameClient.Instance.OnStatusUpdate -= OnStatusUpdate;
            if (CancelMatchmakingButton != null)
            {
                CancelMatchmakingButton.MouseDown -= CancelMatchmakingButtonOnClick;
            }
        }

        public void SwitchType(UIHeaderType type)
        {
            Show();
            switch (type)
            {
                case UIHeaderType.Player:
                    panelPlayer.Show();
                    panelMatchmaking.Hide();
                    navigation.BackButton.Show();
                    // Removing a handler that is not attached does nothing for C# events, so
                    // taking this Player branch again is harmless.
                    QuickGameClient.Instance.OnStatusUpdate -= OnStatusUpdate;
                    CancelMatchmakingButton.MouseDown -= CancelMatchmakingButtonOnClick;

                    if (UIMiniFriendsMenu.instance != null)
                        UIMiniFriendsMenu.instance.Enable();
                    break;
                case UIHeaderType.Matchmaking:
                    // Resets the countdown and shows the placeholder ETA, then draws the searching
                    // text right away, before the first status update arrives.
                    labelETA = "--:--";
					waitTime = 0;
                    navigation.BackButton.Hide();
                    panelMatchmaking.Show();
                    panelPlayer.Hide();
                    OnStatusUpdate(QuickgameStatus.SEARCHING, (int)waitTime);
                    QuickGameClient.Instance.OnStatusUpdate += OnStatusUpdate;
                    CancelMatchmakingButton.MouseDown += CancelMatchmakingButtonOnClick;
                    if (UIMiniFriendsMenu.instance != null)
                        UIMiniFriendsMenu.instance.Disable();
                    break;
            }

            CurrentType = type;
        }

        protected override void Start()
        {
            base.Start();
            // Mirrors the root control's visibility into Show and Hide so the mini friends menu
            // follows the header.
            Control.ControlShown += HandleControlShown;
            Control.ControlHidden += HandleControlHidden;

            // Searches the scene for the friends menu only if none is set yet; it may stay null,
            // which Show and Hide allow for.
            if (miniFriendsMenu == null)
            {
                miniFriendsMenu = FindObjectOfType<UIMiniFriendsMenu>();
            }
            if (miniFriendsMenu != null)
            {
                miniFriendsMenu.Init();
            }
        }
        private void HandleControlHidden(dfControl control, bool value)
        {
            Hide();
        }

        private void HandleControlShown(dfControl control, bool value)
        {
            Show();
        }

        public override void Show()
        {
            base.Show();

            if (miniFriendsMenu != null)
            {
                miniFriendsMenu.Show();
            }
        }

        public override void Hide()
        {
            if (miniFriendsMenu != null)
            {
                miniFriendsMenu.Hide();
            }

            base.Hide();
        }

        public void Init()
        {
            // The singleton is dereferenced without a check, so Init must not run before
            // ServiceManager exists.
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += UserProfileReceived;
            AvatarManager.onAvatarChange += SetCurrentAvatar;
            PlayerNameLabel.Text = PlayerAccount.PlayerName;

            CalculateExpStats();
        }

        void UserProfileReceived(UserProfile profile)
        {
            CalculateExpStats();
        }

        public void CancelMatchmakingButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
			// The same exit call is made by the back key in UIMenuNavigation while the header is
			// in matchmaking mode.
			UIPlayMenu.instance.ExitMatchmaking(true);
        }

        /// <summary>
        /// Update replays (int)waitTime every frame, which differs from waitTime by zero, so only a
        /// new value at least one second away replaces the local countdown. Example: waitTime 12
        /// with 12 incoming is kept; 30 incoming sets it to 30.
        /// </summary>
        private void OnStatusUpdate(QuickgameStatus code, int waitTimeInSeconds)
        {
            mmStatus = code;
            if (Math.Abs(waitTime - waitTimeInSeconds) >= 1)
            {
                waitTime = waitTimeInSeconds;
            }
            

			// FAKE_SEARCHING with a negative wait shows the waiting texts and with zero or more
			// shows the extending texts; a status not listed here leaves both labels unchanged.
			if (code == QuickgameStatus.SEARCHING)
            {
                labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_SEARCHING);
                labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_ETA) + " " + labelETA;
            }
			else if(code == QuickgameStatus.FAKE_SEARCHING && waitTimeInSeconds < 0)
			{
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_WAITING);
				labelETAText.Text =  LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_WAITING_TIME) + " " + labelETA;
			}
			else if(code == QuickgameStatus.FAKE_SEARCHING)
			{
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_EXTENDING);
				labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_ETA) + " " + labelETA;
			}
			else if (code == QuickgameStatus.SERVER_FULL)
            {
                labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_SERVER_FULL);
                labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_QUEUE) + " " + labelETA;
            }
        }

        void SetCurrentAvatar()
        {
            PlayerAvatar.Texture = Singleton<AvatarManager>.instance.CurrentAvatar.Texture;
        }

        /// <summary>
        /// The bar value is the share of the current level's experience span already earned.
        /// Example: thresholds 100 and 200 with 150 experience give (150 - 100) / (200 - 100) =
        /// 0.5. Returns early without a profile, and skips the reagent count when the profile has
        /// no reagent list.
        /// </summary>
        public void CalculateExpStats()
        {
            if (ServiceManager.OutGameUserProfile == null)
                return;
                PlayerNameLabel.Text = PlayerAccount.PlayerName;
                PlayerLevelLabel.Text = ServiceManager.OutGameUserProfile.AccountLevel.ToString();
                float maxExpForCurrentLevel = UserProfile.GetAccountLevelExpRequired(ServiceManager.OutGameUserProfile.AccountLevel + 1);
                float minExpForCurrentLevel = UserProfile.GetAccountLevelExpRequired(ServiceManager.OutGameUserProfile.AccountLevel);
                float currentExpForCurrentLevel = ServiceManager.OutGameUserProfile.GetCurrentAccountExperience();
                PlayerXPProgressBar.Value = (currentExpForCurrentLevel - minExpForCurrentLevel) /
                                             (maxExpForCurrentLevel - minExpForCurrentLevel);
                
                SetCurrentAvatar();
                
                if (ServiceManager.OutGameUserProfile.Reagents == null)
                    return;

                RefreshReagentsValue();
        }

        /// <summary>
        /// Shows the mean quantity over all reagent types, rounded down. Example: 10, 15 and 20
        /// give 45 / 3 = 15. An empty list shows 0.
        /// </summary>
        private void RefreshReagentsValue()
        {
            float reagentsTotal = 0;

            foreach (var reagent in ServiceManager.OutGameUserProfile.Reagents)
            {
                reagentsTotal += reagent.Quantity;
            }

            reagentsTotal /= Math.Max(1, ServiceManager.OutGameUserProfile.Reagents.Count);

            resourceMain.Text = ((int)Math.Floor(reagentsTotal)).ToString();
        }

        /// <summary>
        /// Deducts each listed quantity from the first owned reagent of the same type; a type the
        /// player does not own is skipped.
        /// </summary>
        public void SubtractReagents(List<Reagent> reagents)
        {
            foreach (var reagent in reagents)
            {
                var usedReagent =
                    ServiceManager.OutGameUserProfile.Reagents.FirstOrDefault((owned) => owned.ReagentType == reagent.ReagentType);
                if (usedReagent != null)
                    usedReagent.Quantity -= reagent.Quantity;
            }

            RefreshReagentsValue();
        }

        /// <summary>
        /// Deducts the same amount from every owned reagent type, then refreshes the shown mean.
        /// </summary>
        public void SubtractReagents(int quantity)
        {
            foreach (var reagent in ServiceManager.OutGameUserProfile.Reagents)
            {
                reagent.Quantity -= quantity;
            }

            RefreshReagentsValue();
        }

        void SetTotalMatches(int matchCount)
        {
            GamesLabel.Text = matchCount.ToString();
        }

        void SetWins(int totalWins)
        {
            WinsLabel.Text = totalWins.ToString();
        }

        void Update()
        {
            if (CurrentType == UIHeaderType.Matchmaking)
            {
				
				// While the server is full the countdown stops and labelETA shows waitTime as a
				// plain number instead of mm:ss.
				if(mmStatus == QuickgameStatus.SERVER_FULL)
                {
                    labelETA = waitTime.ToString();
                    return;
                }
				
                timeleft -= Time.deltaTime;
                if (timeleft <= 0)
                {
                    waitTime--;

					
                    // A negative wait is shown by its magnitude, so -75 gives "01:15", except
                    // while searching, where a negative wait shows "--:--".
                    var seconds = (int)Math.Abs(waitTime);
                    string eta;
                    if (mmStatus == QuickgameStatus.SEARCHING && waitTime < 0)
                    {
                        eta = "--:--";
                    }
                    else eta = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");

                    labelETA = eta;
                    timeleft = 1.0f;
                }
            }
            // Runs every frame whatever the header type, replaying the last status so the labels
            // pick up the newest labelETA.
            OnStatusUpdate(mmStatus, (int) waitTime);
        }
    }
}
