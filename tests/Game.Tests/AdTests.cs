/*
 * Tests the watch-an-ad dialog behind the free reagents button, steering Advertisement's Ready and
 * Result fields and reading the reagents the game server holds. Open logs in, gives the server
 * profile 30 Fire reagents and clicks the button, so every reward is measured from 30;
 * ServerReagents reads that count back. A grant reaches the server only after an engine frame has
 * run.
 */
using Example;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
    public class AdTests
    {
        /// <summary>
        /// Asserts that the dialog's visibility equals adReady, so a test that expects no dialog
        /// still gets the hidden one back.
        /// </summary>
        private static UIWatchAdDialog Open(bool adReady, ShowResult result = ShowResult.Finished)
        {
            BootScene scene = RankTests.LogIn("Me");
            GameServer.Instance.Users[0]["Profile"]["Reagents"] = new JArray { new JObject { ["Type"] = "Fire", ["Quantity"] = 30 } };
            Advertisement.Ready = adReady;
            Advertisement.Result = result;
            scene.FreeReagentsButton.DoClick();
            Assert.Equal(adReady, scene.WatchAdDialog.IsVisible);
            return scene.WatchAdDialog;
        }

        private static int ServerReagents()
        {
            return (int)GameServer.Instance.Users[0]["Profile"]["Reagents"][0]["Quantity"];
        }

        [Fact]
        public void TheDialogOpensOnlyWhenAnAdIsReady()
        {
            Assert.False(Open(adReady: false).IsVisible);
            UIWatchAdDialog dialog = Open(adReady: true);
            Assert.True(dialog.IsVisible && dialog.BeforeWatchButtons.IsVisible);
            Assert.False(dialog.AfterWatchButtons.IsVisible);
        }

        [Fact]
        public void AFinishedAdShowsTheRewardAndTheServerGrantsTheBonusOnceADay()
        {
            UIWatchAdDialog dialog = Open(adReady: true);
            dialog.AdButton.DoClick();
            Assert.True(dialog.RewardControl.IsVisible && dialog.AfterWatchButtons.IsVisible);
            Assert.False(dialog.FailedControl.IsVisible || dialog.AdButton.IsVisible);
            EngineLoop.Frame();
            // A finished ad adds 5: 30 becomes 35.
            Assert.Equal(35, ServerReagents());

            // A second ad on the same day is shown but the server grants nothing more, so the
            // count stays 35.
            Advertisement.Ready = true;
            dialog.WatchAd();
            EngineLoop.Frame();
            Assert.Equal(35, ServerReagents());
        }

        [Fact]
        public void AGrantedBonusReachesTheProfileAndTheHeader()
        {
            BootScene scene = RankTests.LogIn("Me");
            scene.DailyClaimButton.DoClick();
            // The daily claim counts the header up to 10 over about a second; the ad's 5 then
            // makes 15, both in the header and in every reagent of the client profile.
            EngineLoop.Run(1.1f);
            Assert.Equal("10", scene.Header.resourceMain.Text);
            Advertisement.Ready = true;
            Advertisement.Result = ShowResult.Finished;
            scene.FreeReagentsButton.DoClick();
            scene.WatchAdDialog.AdButton.DoClick();
            EngineLoop.Run(0.1f);

            Assert.Equal("15", scene.Header.resourceMain.Text);
            Assert.All(ServiceManager.OutGameUserProfile.Reagents, reagent => Assert.Equal(15, reagent.Quantity));
        }

        [Fact]
        public void ASkippedAdShowsTheFailureAndGrantsNothing()
        {
            UIWatchAdDialog dialog = Open(adReady: true, ShowResult.Skipped);
            dialog.AdButton.DoClick();
            EngineLoop.Frame();
            Assert.True(dialog.FailedControl.IsVisible && dialog.AfterWatchButtons.IsVisible);
            Assert.False(dialog.RewardControl.IsVisible);
            // A skipped ad leaves the 30 set by Open.
            Assert.Equal(30, ServerReagents());
        }
    }
}
