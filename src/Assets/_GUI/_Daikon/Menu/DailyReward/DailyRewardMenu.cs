/*
 * Shows the seven-day login reward strip and animates the reagent counter when the reward is
 * claimed. Check decides from the server profile whether to Show. Show builds the items, remembers
 * the highlighted day and subtracts its reagents from ReagentsLabel, and OnClaim tweens the label
 * back up before hiding. Shared state is the static instance, the DailyRewardParent the menu
 * attaches to, and a PlayerPrefs timestamp of the last reward; the profile-received subscription
 * lasts only from Show until Hide or a claim.
 */
using System;
using System.Collections.Generic;
using _GUI._Daikon.Core;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.DailyReward
{
    public class DailyRewardMenu : UIMenu
    {
        public static DailyRewardMenu instance;
        public GameObject DailyRewardItem;
        public dfScrollPanel ScrollPanel;
        public ProgressBarPanel ProgressBar;
        public dfTweenFloat Tween;
        public dfLabel ReagentsLabel;

        /// <summary>
        /// Indexed by day minus one in CreateItems; both arrays must keep seven entries for the
        /// loop there.
        /// </summary>
        public static readonly string[] ReagentsReward = { "10", "15", "20", "20", "20", "20", "20" };
        public static readonly string[] GameBonusReward = { "10%", "25%", "50%", "75%", "100%", "125%", "150%" };

        public event Action DailyClaimed;

        private Transform dailyParent;

        void Awake()
        {
            instance = this;

        }

        protected override void Start()
        {
            // The menu starts hidden; it moves onto the DailyRewardParent and base.Start runs only
            // when one exists in the scene.
            Hide();
            DailyRewardParent parent = FindObjectOfType<DailyRewardParent>();
            if (parent == null)
            {
                return;
            }
            // Reached only with a parent present, since ConnectToCommonSkin looks it up again and
            // uses its transform.
            this.ConnectToCommonSkin();
            base.Start();
        }

        public override void Hide()
        {
            base.Hide();
            ScrollPanel.Clear();
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= ReagentsLabelOnTextChanged;
        }

        private void OnDestroy()
        {
            if (PersistentSingleton<ServiceManager>.instance != null)
            {
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= ReagentsLabelOnTextChanged;
            }
        }

        private void ConnectToCommonSkin()
        {
            this.dailyParent = FindObjectOfType<DailyRewardParent>().transform;
            this.gameObject.transform.parent = this.dailyParent;
            this.GetComponent<dfControl>().RelativePosition = Vector2.zero;
        }

        public override void Show()
        {
            base.Show();
            // Items must be built first: RemoveDailyReagents reads currentDay, which CreateItem
            // sets for the highlighted card.
            CreateItems(ServiceManager.OutGameUserProfile.ConsecutiveLogins);
            RemoveDailyReagents();
            // Removing before adding keeps a single subscription when Show runs repeatedly.
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= ReagentsLabelOnTextChanged;
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += ReagentsLabelOnTextChanged;
        }

        private void ReagentsLabelOnTextChanged(UserProfile obj)
        {
            RemoveDailyReagents();
        }

        private void RemoveDailyReagents()
        {
            // Both texts must parse as integers. E.g. a label of 100 and a 20-reagent day give
            // start 100 and reward 20, and the label shows 80; the claim tween later counts back
            // to 100. Each profile update reruns this against whatever the label holds at that
            // moment.
            this.ReagentsRewardValue = int.Parse(this.currentDay.ReagentsValue.Text);
            this.ReagentsStartValue = int.Parse(this.ReagentsLabel.Text);
            ReagentsLabel.Text = (this.ReagentsStartValue - this.ReagentsRewardValue).ToString();

        }

        private int ReagentsStartValue;
        private int ReagentsRewardValue;
        private DailyRewardItem currentDay;

        private void ScheduleNotifications()
        {
            PersistentSingleton<NotificationManager>.instance.CancelLocalNotifications();
            // Clamping to 1..6 keeps the index inside the seven-entry arrays. Since CreateItems
            // shows index i as day i+1, index day is the next day's reward, e.g. 3 logins
            // schedules "20" and "75%".
            var day = Mathf.Clamp(ServiceManager.OutGameUserProfile.ConsecutiveLogins, 1, 6);
            PersistentSingleton<NotificationManager>.instance.ScheduleDailyNotification(ReagentsReward[day], GameBonusReward[day]);
            PersistentSingleton<NotificationManager>.instance.ScheduleWeeklyNotification();
        }

        private void CreateItems(int day)
        {
            ScrollPanel.Clear();
            // Highlights the card equal to the login count, with the last card taking every count
            // of 7 or more; a count of 0 highlights none and does not update currentDay.
            for (int i = 0; i < 7; i++)
            {
                CreateItem(ReagentsReward[i], GameBonusReward[i], LanguageManager.GetLocalizedString("DAILY_DAY" + ((i + 1 > 7) ? 7 : (i + 1))), i == 6 ? day >= 7 : day == i + 1, i + 1);
            }
            // Adds 0.015 to the fraction, e.g. 3 logins gives about 0.444; counts of 7 or more
            // exceed 1 and are clamped by ProgressBarPanel.
            this.ProgressBar.SetValue((day / 7f) + 0.015f);
        }

        private void CreateItem(string reagents, string gameBonus, string day, bool highlight, int dayNumber)
        {
            var dItem = ScrollPanel.AddPrefab(this.DailyRewardItem).GetComponent<DailyRewardItem>();
            dItem.Init(reagents, gameBonus, day, highlight, dayNumber);
            if (highlight)
            {
                this.currentDay = dItem;
            }
        }

        public void Check()
        {
            if (NetworkManager.isOfflineMode)
            {
                return;
            }
            // The flag is cleared after Show, so the strip appears once per granted reward; the
            // stored time feeds the elapsed-day check below.
            if (ServiceManager.OutGameUserProfile.NewRewardGranted)
            {
                Show();
                ServiceManager.OutGameUserProfile.NewRewardGranted = false;
                this.PlayerPrefsRewardTime = DateTime.UtcNow;
                ScheduleNotifications();
            }
            else if (this.PlayerPrefsRewardTime != DateTime.MinValue && DateTime.UtcNow - this.PlayerPrefsRewardTime > new TimeSpan(1, 0, 0, 0))
            {
                // Reached only when there is no new reward and the stored time is more than a day
                // old; resetting the time first allows at most one reconnect per elapsed day.
                this.PlayerPrefsRewardTime = DateTime.UtcNow;
                PlayerAccount.ReconnectAccount();
            }
        }

        public DateTime PlayerPrefsRewardTime
        {
            get
            {
                try
                {
                    // A missing key or an unparseable stored string yields MinValue, which
                    // disables the elapsed-day check in Check.
                    var result = DateTime.MinValue;
                    if (PlayerPrefs.HasKey("LastDailyRewardAt"))
                    {
                        result = Convert.ToDateTime(PlayerPrefs.GetString("LastDailyRewardAt"));
                    }
                    return result;
                }
                catch
                {
                    return DateTime.MinValue;
                }

            }
            set
            {
                // Written with the default DateTime string form and read back with
                // Convert.ToDateTime, both using the current culture.
                PlayerPrefs.SetString("LastDailyRewardAt", value.ToString());
                PlayerPrefs.Save();
            }
        }

        public void OnClaim(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (DailyClaimed != null)
            {
                DailyClaimed();
            }
            // Unsubscribing before the tween keeps profile updates from rewriting the label while
            // it animates.
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= ReagentsLabelOnTextChanged;

            var list = new List<Reagent>();
            foreach (var name in Enum.GetNames(typeof(ReagentType)))
            {
                var reagent = new Reagent();
                reagent.Type = name;
                list.Add(reagent);
            }
            TweenReagents();
            Hide();
        }

        private void TweenReagents()
        {
            var tween = this.Tween;
            tween.Length = 1f;
            // The handler is removed, then re-added, so repeated claims do not stack callbacks.
            tween.TweenValueChanged -= TweenValueChanged;
            tween.TweenValueChanged += TweenValueChanged;
            tween.Play();
        }

        private void TweenValueChanged(float f)
        {
            // Counts from start minus reward back up to start: with start 100 and reward 20, f 0.5
            // shows 90; f exactly 1 forces the start value.
            ReagentsLabel.Text = (ReagentsStartValue + (int) (((float)ReagentsRewardValue) * f) - ReagentsRewardValue).ToString();
            if (f == 1)
            {
                ReagentsLabel.Text = ReagentsStartValue.ToString();
            }
        }

        public void DestroyDaily()
        {
            // instance is cleared before destruction so it never points at the destroyed menu.
            instance = null;
            Destroy(gameObject);
        }
    }
}
