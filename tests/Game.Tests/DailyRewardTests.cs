/*
 * Tests the daily reward window: which day of the week is today for a login streak, the streak bar
 * and the reminder notifications, claiming with the count-up of reagents, and showing the window
 * again when the main menu returns more than a day after the last reward. LogInAfter fakes the
 * streak on the game server before logging in, and ShowMainMenuAgain moves the stored reward time
 * back before re-entering the main menu.
 */
using System;
using System.Linq;
using Assets._GUI._Daikon.Menu.DailyReward;
using Example;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.iOS;
using Xunit;

namespace Game.Tests
{
    public class DailyRewardTests
    {
        /// <summary>Logs in on the day after a streak of that many days (0: a new player).</summary>
        private static BootScene LogInAfter(int streak)
        {
            GameServer.Reset();
            if (streak > 0)
            {
                RankTests.Player("Me", -1)["ConsecutiveLogins"] = streak;
                // A last login yesterday makes today continue the streak, so a streak of 2 shows
                // day 3 as today.
                GameServer.Instance.Users[0]["LastLoginDay"] = DateTime.UtcNow.Date.AddDays(-1);
            }
            // resetServer false keeps the streak written above.
            return RankTests.LogIn("Me", resetServer: false);
        }

        private static string[] Days(DailyRewardMenu menu)
        {
            // Each row reads as "Day N: reagents +bonus", with " (today)" where its highlight is
            // active.
            return menu.ScrollPanel.Controls.Select(row => row.GetComponent<DailyRewardItem>()).Select(day =>
                day.DayLabel.Text + ": " + day.ReagentsValue.Text + " +" + day.GameBonus.Text + (day.Highlight.activeSelf ? " (today)" : "")).ToArray();
        }

        /// <summary>The main menu shows again that many hours after the last reward.</summary>
        private static void ShowMainMenuAgain(BootScene scene, int hoursSinceReward)
        {
            scene.DailyReward.PlayerPrefsRewardTime = DateTime.UtcNow.AddHours(-hoursSinceReward);
            GameStateManager.GoToState(GameStateType.MainMenu, true);
            EngineLoop.Run(0.2f);
        }

        [Fact]
        public void FirstLoginOfTheDayShowsTheWeekWithTodayAndTheStreakBar()
        {
            NotificationServices.CancelAllLocalNotifications();
            DailyRewardMenu daily = LogInAfter(2).DailyReward;

            Assert.True(daily.IsVisible);
            Assert.Equal(new[] { "Day 1: 10 +10%", "Day 2: 15 +25%", "Day 3: 20 +50% (today)", "Day 4: 20 +75%", "Day 5: 20 +100%",
                "Day 6: 20 +125%", "Day 7+: 20 +150%" }, Days(daily));
            // The bar is 700 wide times the day's share of the week plus 0.015: day 3 gives 700 ×
            // (3/7 + 0.015) ≈ 310.5.
            Assert.Equal(700f * (3f / 7f + 0.015f), daily.ProgressBar.GetComponent<dfPanel>().Width, 3);
            LocalNotification[] notifications = NotificationServices.scheduledLocalNotifications;
            Assert.Contains("Get free 20 crowns and 75% more", notifications[0].alertBody);
            // The first notification fires a day from now in local time and names tomorrow's
            // reward, 20 crowns and 75%.
            Assert.Equal(DateTime.Now.AddDays(1), notifications[0].fireDate, TimeSpan.FromMinutes(1));
            Assert.Equal(2, notifications.Length);
        }

        [Fact]
        public void ClaimingClosesTheWindowAndCountsTheReagentsUpByTheReward()
        {
            BootScene scene = LogInAfter(0);
            DailyRewardMenu daily = scene.DailyReward;
            Assert.Equal("Day 1: 10 +10% (today)", Days(daily)[0]);
            int before = int.Parse(daily.ReagentsLabel.Text);

            bool claimed = false;
            daily.DailyClaimed += () => claimed = true;
            scene.DailyClaimButton.DoClick();
            Assert.True(claimed);
            Assert.False(daily.IsVisible);
            // The label counts up over about a second: after 0.5 s it lies between +3 and +7,
            // after 1.1 s it has reached the full +10.
            EngineLoop.Run(0.5f);
            Assert.InRange(int.Parse(daily.ReagentsLabel.Text), before + 3, before + 7);
            EngineLoop.Run(0.6f);
            Assert.Equal(before + 10, int.Parse(daily.ReagentsLabel.Text));
        }

        [Fact]
        public void WithoutARewardParentInTheSceneTheWindowStaysHidden()
        {
            EngineLoop.Reset();
            GameObject go = new GameObject("DailyReward");
            go.AddComponent<dfPanel>();
            DailyRewardMenu daily = go.AddComponent<DailyRewardMenu>();
            daily.ScrollPanel = BootScene.Child(go, "Days").AddComponent<dfScrollPanel>();
            EngineLoop.Frame();

            Assert.Empty(EngineLoop.Exceptions);
            Assert.False(daily.IsVisible);
        }

        [Fact]
        public void AWindowShownTwiceThenHiddenOrDestroyedNoLongerTakesTheRewardOffTheHeader()
        {
            DailyRewardMenu daily = LogInAfter(0).DailyReward;
            // balance includes the day-1 reward of 10; after each way of closing, re-applying the
            // profile must leave the label there.
            int balance = int.Parse(daily.ReagentsLabel.Text) + 10;
            foreach (Action close in new Action[] { daily.Hide, daily.DestroyDaily })
            {
                daily.Show();
                close();
                EngineLoop.Frame();
                PersistentSingleton<ServiceManager>.instance.SetUserProfile(ServiceManager.OutGameUserProfile);
                Assert.Equal(balance, int.Parse(daily.ReagentsLabel.Text));
            }
        }

        [Fact]
        public void AfterMoreThanADayTheMainMenuReconnectsAndTheNextDayIsGranted()
        {
            BootScene scene = LogInAfter(0);
            scene.DailyClaimButton.DoClick();
            // Twenty hours after the reward the window stays hidden.
            ShowMainMenuAgain(scene, hoursSinceReward: 20);
            Assert.False(scene.DailyReward.IsVisible);

            // The server's last login is moved to yesterday so the reconnect continues the streak;
            // with 25 hours passed the window shows day 2 as today and the streak becomes 2.
            GameServer.Instance.Users[0]["LastLoginDay"] = DateTime.UtcNow.Date.AddDays(-1);
            ShowMainMenuAgain(scene, hoursSinceReward: 25);
            Assert.True(scene.DailyReward.IsVisible);
            Assert.Equal("Day 2: 15 +25% (today)", Days(scene.DailyReward)[1]);
            Assert.Equal(2, ServiceManager.OutGameUserProfile.ConsecutiveLogins);
        }
    }
}
