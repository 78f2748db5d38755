/*
 * Drives the rank menu end to end against in-memory game and chat servers. Each test resets the
 * engine loop and the servers, builds the boot scene and logs in. It then seeds users whose
 * profile Rank and TotalWins it writes directly, clicks menu buttons and advances frames or
 * simulated seconds. Rows flattens the visible list items into one string each, so a whole table
 * can be compared at once. Because profiles can still be edited after the menu first loads, the
 * tests use this to check when the menu asks the server again and when it reuses the list it
 * already has.
 */
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Example;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using XmppStandIn;
using Xunit;

namespace Game.Tests
{
    public class RankTests
    {
        /// <summary>
        /// Logs in as name on a freshly built boot scene and returns that scene.
        /// </summary>
        internal static BootScene LogIn(string name, bool resetServer = true)
        {
            // Resets the loop, and the game server too unless resetServer is false, so players
            // seeded before the call survive the login. Online mode is forced so the menus talk to
            // the server. A tenth of a second runs before LoginTests.LogIn drives the login
            // itself.
            EngineLoop.Reset();
            if (resetServer)
            {
                GameServer.Reset();
            }
            NetworkManager.isOfflineMode = false;
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            return LoginTests.LogIn(scene, name);
        }

        /// <summary>A player on the server with that rank and wins.</summary>
        internal static JObject Player(string name, int rank, int wins = 0)
        {
            // Logging in by device id ensures a user of that name exists; the profile is then
            // found by Username, and First throws if no user matches.
            GameServer.Instance.LoginByDeviceId(name, name);
            JObject profile = (JObject)GameServer.Instance.Users.First(u => (string)u["Username"] == name)["Profile"];
            // The profile JObject is the one held in the server's user list, so rank and wins
            // written here are what later requests return.
            profile["Rank"] = rank;
            profile["OverallMatchStatistics"] = new JObject { ["TotalWins"] = wins };
            return profile;
        }

        private static UIRankMenu OpenRankMenu(BootScene scene)
        {
            // One frame after the click lets the menu show and send its first request before it is
            // returned.
            scene.RankButton.DoClick();
            EngineLoop.Frame();
            return scene.RankMenu;
        }

        private static string[] Rows(UIRankMenu menu)
        {
            // Only visible rows count. Each row joins rank number text, name, a space, the wins
            // label and " (you)" when the local-player background shows, so "1." + "Bob" + " " +
            // "7" gives "1.Bob 7".
            return menu.TopRankScrollPanel.Controls.Where(row => row.IsVisible).Select(row => row.GetComponent<TopRankListItem>()).Select(row =>
                row.RankNumber.Text + row.Name.Text + " " + row.TotalWinsLabel.Text + (row.LocalPlayerBackground.IsVisible ? " (you)" : "")).ToArray();
        }

        private static string[] Refresh(UIRankMenu menu)
        {
            // The default top-ranks button asks again for the current rank; the frame lets the
            // answer or the kept list be drawn.
            menu.DefaultTopRanksButton.DoClick();
            EngineLoop.Frame();
            return Rows(menu);
        }

        [Fact]
        public void TopPlayersOfARankComeFromTheServerAndAreKeptFor80Seconds()
        {
            BootScene scene = LogIn("Me");
            Player("Ann", 1, 3);
            Player("Bob", 1, 7);
            Player("Cid", 2, 9);
            UIRankMenu menu = OpenRankMenu(scene);
            Assert.Equal("First to achieve rank  1", menu.DescriptionLabel.Text);
            Assert.Equal("avatar_gold", menu.NavigationHeaderAvatarSprite.Texture.name);
            // Rank 1 lists only its own players, most wins first; the rank-2 player is left out
            // and the preloader is hidden once rows arrive.
            Assert.Equal(new[] { "1.Bob 7", "2.Ann 3" }, Rows(menu));
            Assert.False(menu.Preloader.activeSelf);

            // A rank-1 player added after the first load is still missing at 70 s because the kept
            // list is reused. After 81 s in total the refresh fetches it, and a second refresh
            // returns the same three rows.
            Player("Dee", 1, 9);
            EngineLoop.Run(70f);
            Assert.Equal(new[] { "1.Bob 7", "2.Ann 3" }, Refresh(menu));
            EngineLoop.Run(11f);
            Assert.Equal(new[] { "1.Dee 9", "2.Bob 7", "3.Ann 3" }, Refresh(menu));
            Assert.Equal(new[] { "1.Dee 9", "2.Bob 7", "3.Ann 3" }, Refresh(menu));
        }

        [Fact]
        public void RankMenusExitGoesBackToThePlayMenu()
        {
            BootScene scene = LogIn("Me");
            OpenRankMenu(scene);
            Assert.Equal("[MainMenu screen] [Rank screen]", scene.Describe());

            scene.RankMenu.Exit.DoClick();
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());
        }

        [Fact]
        public void RankArrowsStepBetweenTheFirstAndTheLastRank()
        {
            UIRankMenu menu = OpenRankMenu(LogIn("Me"));
            System.Func<dfControl, string> click = button =>
            {
                button.DoClick();
                EngineLoop.Frame();
                // Each click reports the description's last word, which is the rank number, plus a
                // marker for each visible arrow. Rank 1 hides Previous and rank 25 hides Next.
                return menu.DescriptionLabel.Text.Split(' ').Last() + (menu.Previous.IsVisible ? " <" : "") + (menu.Next.IsVisible ? " >" : "");
            };

            Assert.Equal("2 < >", click(menu.Next));
            Assert.Equal("1 >", click(menu.Previous));
            Assert.Equal("25 <", click(menu.Last));
            Assert.Equal("1 >", click(menu.First));
        }

        [Fact]
        public void ArrowsClickedWhileARankIsLoadingLeaveTheRankItLoads()
        {
            BootScene scene = LogIn("Me");
            Player("Ann", 1, 3);
            Player("Cid", 2, 9);
            // No frame runs between opening the menu and clicking Next, so that click arrives
            // while rank 1 is still loading and is dropped. The second click, after the frame,
            // moves to rank 2.
            scene.RankButton.DoClick();
            UIRankMenu menu = scene.RankMenu;
            menu.Next.DoClick();
            EngineLoop.Frame();
            Assert.Equal("First to achieve rank  1", menu.DescriptionLabel.Text);
            Assert.False(menu.Previous.IsVisible);

            menu.Next.DoClick();
            EngineLoop.Frame();
            Assert.Equal(new[] { "1.Cid 9" }, Rows(menu));
        }

        [Fact]
        public void NoAnswerFromTheServerShowsTheErrorAndTheRankIsAskedAgainLater()
        {
            BootScene scene = LogIn("Me");
            Player("Ann", 1, 3);
            GameServer server = GameServer.Instance;
            // With no server instance the request gets no answer, so the menu shows its error
            // message over an empty list.
            GameServer.Instance = null;
            UIRankMenu menu = OpenRankMenu(scene);
            Assert.True(menu.MessageLabel.IsVisible);
            Assert.Equal("Couldn't find players with selected rank", menu.MessageLabel.Text);
            Assert.Empty(Rows(menu));

            GameServer.Instance = server;
            // 81 seconds outlasts the 80-second keep time, so the refresh asks the restored server
            // again and hides the error.
            EngineLoop.Run(81f);
            Assert.Equal(new[] { "1.Ann 3" }, Refresh(menu));
            Assert.False(menu.MessageLabel.IsVisible);
        }

        [Fact]
        public void FriendsAreRankedWithThePlayerOnceTheirProfilesArrive()
        {
            // Servers are reset here and LogIn is told not to, so the local player's rank 5 and 4
            // wins exist before login.
            GameServer.Reset();
            ChatServer.Reset();
            Player("Me", 5, 4);
            UIRankMenu menu = OpenRankMenu(LogIn("Me", resetServer: false));
            Player("Ann", 3, 8);
            Player("Bob", -1, 1);
            Player("Cid", 2, 6);

            // Each friend subscribes to the local player and is approved; one frame then lets
            // their profiles arrive before the friends view opens.
            foreach (string friend in new[] { "Bob", "Ann" })
            {
                ChatServer.Instance.Subscribe(friend, "Me");
                ChatServer.Instance.Approve("Me", friend);
            }
            EngineLoop.Frame();
            menu.PositionWithFriendsButton.DoClick();
            Assert.Equal("Your rank compared to your friends", menu.DescriptionLabel.Text);
            // Friends and the player are ordered by rank. A rank of -1 shows " ? " in place of a
            // number and comes last.
            Assert.Equal(new[] { "3.Ann 8", "5.Me 4 (you)", " ? Bob 1" }, Rows(menu));
        }

        [Fact]
        public void FriendsAtTheContactLimitFillEveryRowWithoutTheOneThatDoesNotFit()
        {
            GameServer.Reset();
            ChatServer.Reset();
            Player("Me", 9);
            UIRankMenu menu = OpenRankMenu(LogIn("Me", resetServer: false));
            // Fills the contact list up to XmppClient.MaxNumberOfContacts friends, all at rank 3,
            // above the player's rank 9. The view keeps 50 rows, and the player's own row is the
            // one left out.
            for (int i = 0; i < XmppClient.MaxNumberOfContacts; i++)
            {
                Player("F" + i, 3);
                ChatServer.Instance.Subscribe("F" + i, "Me");
                ChatServer.Instance.Approve("Me", "F" + i);
            }
            EngineLoop.Frame();
            menu.PositionWithFriendsButton.DoClick();
            Assert.Equal(50, Rows(menu).Length);
            Assert.DoesNotContain("9.Me 0 (you)", Rows(menu));
        }
    }
}
