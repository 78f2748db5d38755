/*
 * Tests the friends list, mini friends, invitations, player search, presence and the room lobby,
 * with the game server and chat server classes playing the other users. Player registers a user on
 * the game server and sets his chat presence, and Friend also makes him Aria's friend on the chat
 * server; Reset clears the engine and both servers and runs before the players are added, since
 * LogIn reads them. Lobby tests turn the network on and connect extra PhotonPeer instances as
 * rivals in the room.
 */
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._Manager;
using Assets._Network;
using Assets.game;
using ExitGames.Client.Photon;
using Example;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using XmppStandIn;
using Xunit;

namespace Game.Tests
{
    public class FriendsTests
    {
        private static BootScene LogIn(string name = "Aria")
        {
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            return LoginTests.LogIn(scene, name);
        }

        /// <summary>Another player the game server holds, present on the chat server.</summary>
        private static void Player(string name, Presence presence = Presence.Online, int level = 1)
        {
            GameServer.Instance.LoginByDeviceId(name + "-device", name);
            // Last() is the user just made by LoginByDeviceId.
            GameServer.Instance.Users.Last()["Profile"]["AccountLevel"] = level;
            GameServer.Instance.Users.Last()["Profile"]["Avatar"] = "avatar_mage";
            ChatServer.Instance.SetPresence(name, presence);
        }

        private static void Friend(string name, Presence presence = Presence.Online, int level = 1)
        {
            Player(name, presence, level);
            // The player asks to follow Aria and Aria approves, so each ends up on the other's
            // roster.
            ChatServer.Instance.Subscribe(name, "Aria");
            ChatServer.Instance.Approve("Aria", name);
        }

        private static void Reset()
        {
            // Must run before Player and Friend, since it also clears the servers they write to.
            EngineLoop.Reset();
            GameServer.Reset();
            ChatServer.Reset();
        }

        /// <summary>Logs in with the network on: the player's peer is in the room.</summary>
        private static BootScene LogInOnline()
        {
            Reset();
            NetworkManager.isOfflineMode = false;
            return LogIn();
        }

        private static T[] Rows<T>(dfControl list) where T : Component
        {
            return list.GetComponentsInChildren<T>();
        }

        [Fact]
        public void FriendRowShowsLevelAndPresenceFollowingItsChanges()
        {
            Reset();
            Friend("Ronja", Presence.Online, 3);
            BootScene scene = LogIn();

            FriendsActivity row = Rows<FriendsActivity>(scene.Friends.FriendsList).Single();
            Assert.Equal("Ronja", row.NameLabel.Text);
            Assert.Equal("3", row.Level.Text);
            Assert.False(row.Preloader.IsVisible);
            Assert.Equal("ONLINE", row.StatusLabel.Text);
            Assert.True(row.OnlineIcon.IsVisible);

            ChatServer.Instance.SetPresence("Ronja", Presence.Playing);
            // Presence changes reach the row at once, with no frame run.
            Assert.Equal("IN GAME", row.StatusLabel.Text);
            Assert.True(row.InGameIcon.IsVisible);
            Assert.False(row.OnlineIcon.IsVisible);

            ChatServer.Instance.SetPresence("Ronja", Presence.Offline);
            Assert.Equal("OFFLINE", row.StatusLabel.Text);
            Assert.False(row.InGameIcon.IsVisible || row.OnlineIcon.IsVisible);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PlayerShowsInGameToFriendsWhileAMatchIsPlayed()
        {
            Reset();
            LogIn();
            EngineLoop.LevelLoaded += level =>
            {
                // Loading the Game level builds a MatchScene for the match the player enters, so
                // QuitGame has one to leave.
                if (level == "Game")
                {
                    MatchScene.Build();
                }
            };
            Assert.Equal(Presence.Online, ChatServer.Instance.GetPresence("Aria"));

            GameStateManager.GoToState(GameStateType.LoadingGame);
            EngineLoop.Run(0.1f);
            // Entering the loading-game state sets Aria's chat presence to Playing; quitting the
            // match sets it back to Online.
            Assert.Equal(Presence.Playing, ChatServer.Instance.GetPresence("Aria"));

            GameManager.instance.QuitGame();
            EngineLoop.Run(0.1f);
            Assert.Equal(Presence.Online, ChatServer.Instance.GetPresence("Aria"));
        }

        [Fact]
        public void RemovingAFriendAsksFirstThenEndsTheFriendshipBothWays()
        {
            Reset();
            Friend("Ronja");
            BootScene scene = LogIn();
            FriendsActivity row = Rows<FriendsActivity>(scene.Friends.FriendsList).Single();

            row.RemoveFriendButton.DoClick();
            // Describe lists the open screens and the dialog, which names the friend.
            Assert.Equal("[MainMenu screen] [Play screen] [dialog: Do you want to remove friend: Ronja?]", scene.Describe());
            // Until the dialog is answered the friendship stands on the chat server.
            Assert.Equal(new[] { "Ronja" }, ChatServer.Instance.Roster("Aria"));

            // Buttons[0] confirms here; after a frame both rosters, the friends list and the mini
            // friends are empty.
            scene.Dialog.Buttons[0].DoClick();
            EngineLoop.Frame();
            Assert.Empty(ChatServer.Instance.Roster("Aria"));
            Assert.Empty(ChatServer.Instance.Roster("Ronja"));
            Assert.Empty(Rows<FriendsActivity>(scene.Friends.FriendsList));
            Assert.Empty(scene.MiniFriends.MiniFriendsMenuContainer.Controls);
        }

        [Fact]
        public void ProfileButtonOpensTheFriendsProfileWithTheTotalsItHolds()
        {
            Reset();
            Friend("Ronja", Presence.Online, 7);
            // Ronja's match, win and experience totals are set before login, and the account page
            // shows them.
            JObject ronja = RankTests.Player("Ronja", -1, wins: 5);
            ronja["MatchCount"] = 12;
            ronja["AccountExperience"] = 3120;
            BootScene scene = LogIn();

            Rows<FriendsActivity>(scene.Friends.FriendsList).Single().ProfileButton.DoClick();

            Assert.True(scene.Account.IsVisible);
            Assert.Equal("Ronja", scene.Account.NameLabel.Text);
            Assert.Equal("7", scene.Account.LevelLabel.Text);
            // The avatar set by Player shows as the account page's texture.
            Assert.Equal("avatar_mage", scene.Account.Avatar.Texture.name);
            Assert.Equal("Ronja, level 7 | Total Matches: 12, Total Wins: 5, Total Experience: 3120", scene.DescribeAccount());
        }

        [Fact]
        public void SearchedPlayerIsInvitedOnceShowsPendingThenAFriendWhenAccepted()
        {
            Reset();
            Player("Vesna", Presence.Online, 4);
            BootScene scene = LogIn();
            scene.Friends.SearchTextbox.Text = "Vesna";
            scene.Friends.SearchButton.DoClick();
            EngineLoop.Run(0.1f);

            FriendSearchAcceptListItem row = Rows<FriendSearchAcceptListItem>(scene.Friends.SearchResults).Single();
            Assert.Equal("4", row.Level.Text);
            Assert.Equal("Add to friends list", row.TextNotification.Text);
            Assert.True(row.AddFriendIcon.IsVisible);

            row.InviteButton.DoClick();
            // The second click sends no second request: Vesna holds just one, from Aria.
            row.InviteButton.DoClick();
            EngineLoop.Frame();
            Assert.Equal(new[] { "Aria" }, ChatServer.Instance.Requests("Vesna"));
            Assert.Equal("INVITE PENDING", row.TextNotification.Text);
            Assert.True(row.PendingInvitationIcon.IsVisible);
            // Once the invite is pending, a click on the button returns false.
            Assert.False(row.InviteButton.DoClick());

            // Vesna approving Aria's request turns the row into a friend row with her presence,
            // and after a frame she is in the friends list.
            ChatServer.Instance.Approve("Vesna", "Aria");
            EngineLoop.Frame();
            Assert.True(row.IsYourFriendIcon.IsVisible);
            Assert.False(row.PendingInvitationIcon.IsVisible);
            Assert.Equal("ONLINE", row.PlayerStatusLabel.Text);
            Assert.Equal("Vesna", Rows<FriendsActivity>(scene.Friends.FriendsList).Single().NameLabel.Text);
        }

        [Fact]
        public void AcceptedInvitationBecomesAFriendADeclinedOneIsGone()
        {
            Reset();
            BootScene scene = LogIn();
            Player("Ronja", Presence.Online, 2);
            Player("Tarn");
            ChatServer.Instance.Subscribe("Ronja", "Aria");
            // Both players ask Aria; after a short run the invitations list holds Ronja, then
            // Tarn.
            ChatServer.Instance.Subscribe("Tarn", "Aria");
            EngineLoop.Run(0.1f);
            BecomeFriendInvitationListItem[] rows = Rows<BecomeFriendInvitationListItem>(scene.Friends.InvitationsList);
            Assert.Equal(new[] { "Ronja", "Tarn" }, rows.Select(r => r.UsernameLabel.Text));
            Assert.Equal("2", rows[0].Level.Text);

            // Accepting adds Ronja to Aria's roster and the friends list and removes her
            // invitation row.
            rows[0].AcceptButton.DoClick();
            EngineLoop.Frame();
            Assert.Equal(new[] { "Ronja" }, ChatServer.Instance.Roster("Aria"));
            Assert.Equal("Ronja", Rows<FriendsActivity>(scene.Friends.FriendsList).Single().NameLabel.Text);
            rows = Rows<BecomeFriendInvitationListItem>(scene.Friends.InvitationsList);
            Assert.Equal("Tarn", rows.Single().UsernameLabel.Text);

            // Declining removes Tarn's request and row without touching the roster.
            rows[0].DeclineButton.DoClick();
            EngineLoop.Frame();
            Assert.Empty(Rows<BecomeFriendInvitationListItem>(scene.Friends.InvitationsList));
            Assert.Empty(ChatServer.Instance.Requests("Aria"));
            Assert.Equal(new[] { "Ronja" }, ChatServer.Instance.Roster("Aria"));
        }

        [Fact]
        public void MiniFriendsRowsTakeAnOnlineFriendIntoThePartyAndDropOneWhoStartsPlaying()
        {
            Reset();
            Friend("Ronja");
            Friend("Tarn");
            Friend("Ulf", Presence.Offline);
            BootScene scene = LogIn();
            scene.FriendsButton.DoClick();
            dfControl container = scene.MiniFriends.MiniFriendsMenuContainer;
            MiniFriendActivity Row(string name) => container.Controls.Select(c => c.GetComponent<MiniFriendActivity>()).Single(r => r.Username == name);
            // Offline Ulf is not listed among the mini friends.
            Assert.Equal(new[] { "Ronja", "Tarn" }, container.Controls.Select(c => c.GetComponent<MiniFriendActivity>().Username));

            Row("Ronja").MainPanel.DoClick();
            Assert.Equal("Ronja", scene.MiniFriends.Party.Single().Name);
            Assert.True(Row("Ronja").ActiveIconControl.IsVisible);

            // Starting to play drops Ronja from the party and moves her row after Tarn's; clicking
            // her then adds nothing.
            ChatServer.Instance.SetPresence("Ronja", Presence.Playing);
            Assert.Empty(scene.MiniFriends.Party);
            Assert.Equal(new[] { "Tarn", "Ronja" }, container.Controls.Select(c => c.GetComponent<MiniFriendActivity>().Username));
            Assert.True(Row("Ronja").InGameIconControl.IsVisible);
            Row("Ronja").MainPanel.DoClick();
            Assert.Empty(scene.MiniFriends.Party);

            // Tarn going offline removes his row, and Ulf coming online adds one after Ronja's.
            ChatServer.Instance.SetPresence("Ulf", Presence.Online);
            ChatServer.Instance.SetPresence("Tarn", Presence.Offline);
            Assert.Equal(new[] { "Ronja", "Ulf" }, container.Controls.Select(c => c.GetComponent<MiniFriendActivity>().Username));
        }

        [Fact]
        public void AFriendBackFromAGameJoinsThePartyAgainOnTheFirstClick()
        {
            Reset();
            Friend("Ronja");
            BootScene scene = LogIn();
            scene.FriendsButton.DoClick();
            MiniFriendActivity row = scene.MiniFriends.MiniFriendsMenuContainer.Controls[0].GetComponent<MiniFriendActivity>();
            row.MainPanel.DoClick();
            ChatServer.Instance.SetPresence("Ronja", Presence.Playing);
            ChatServer.Instance.SetPresence("Ronja", Presence.Online);

            // The click after her return must add her, not toggle her out.
            row.MainPanel.DoClick();
            Assert.Equal("Ronja", scene.MiniFriends.Party.Single().Name);
            Assert.True(row.ActiveIconControl.IsVisible);
        }

        [Fact]
        public void TheHeadersFriendsButtonOpensTheMiniFriendsAndAFriendGoingOfflineLeavesTheParty()
        {
            Reset();
            Friend("Ronja");
            BootScene scene = LogIn();
            dfControl container = scene.MiniFriends.MiniFriendsMenuContainer;
            Assert.False(container.IsVisible);
            scene.FriendsButton.DoClick();
            Assert.True(container.IsVisible);
            container.Controls.Single().GetComponent<MiniFriendActivity>().MainPanel.DoClick();
            Assert.Equal("Ronja", scene.MiniFriends.Party.Single().Name);

            // Going offline takes Ronja out of the party and her row out of the container; the
            // header button then closes the container.
            ChatServer.Instance.SetPresence("Ronja", Presence.Offline);
            Assert.Empty(scene.MiniFriends.Party);
            Assert.Empty(container.Controls);
            scene.FriendsButton.DoClick();
            Assert.False(container.IsVisible);
        }

        [Fact]
        public void LobbySlotsShowThePlayersWithTheLocalOneHighlightedBotsAndEmptySlots()
        {
            BootScene scene = LogInOnline();
            // A second peer joins the room as Rival; the finally block disconnects it even when an
            // assert fails.
            var rival = new PhotonPeer(null) { PlayerName = "Rival" };
            try
            {
                // With the bots key set, empty slots are filled with named bots.
                PhotonPeer.RoomProperties[Room.BotsKey] = true;
                UIMenuManager.GoToMenu(UIMenuType.RoomLobby);
                Assert.Equal("West 1: Aria (you); West 2: Bot Brisk; West 3: Bot Corvin; East 1: Bot Dagny; East 2: Bot Eskil; East 3: Bot Fenna", scene.DescribeLobby());

                rival.Connect();
                EngineLoop.Frame();
                // The rival takes the first East slot, with its background but without
                // selectedCharBlood.
                Assert.Equal("Rival", scene.RoomLobby.EastSlots[0].labelPlayerName.Text);
                Assert.False(scene.RoomLobby.EastSlots[0].selectedCharBlood.IsVisible);
                Assert.True(scene.RoomLobby.EastSlots[0].BG.IsVisible);

                // In coop every player is West, the free West slot shows the connecting text and
                // East holds unnamed bots.
                PhotonPeer.RoomProperties[Room.BotsKey] = false;
                PhotonPeer.RoomProperties[Room.CoopKey] = true;
                scene.RoomLobby.ShowSlots();
                string connecting = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING);
                Assert.Equal("West 1: Aria (you); West 2: Rival; West 3: " + connecting + "; East 1: <Bot>; East 2: <Bot>; East 3: <Bot>", scene.DescribeLobby());

                // Once the local peer has disconnected, even the first West slot shows (EMPTY).
                NetworkManager.instance.PhotonGame.loadBalancingPeer.Disconnect();
                scene.RoomLobby.ShowSlots();
                Assert.Equal("(EMPTY)", scene.RoomLobby.WestSlots[0].labelPlayerName.Text);
                Assert.False(scene.RoomLobby.WestSlots[0].selectedCharBlood.IsVisible);
            }
            finally
            {
                rival.Disconnect();
            }
        }

        [Fact]
        public void APlayerLeavingTheRoomFreesHisLobbySlot()
        {
            BootScene scene = LogInOnline();
            var rival = new PhotonPeer(null) { PlayerName = "Rival" };
            rival.Connect();
            EngineLoop.Frame();
            scene.PlayButton.DoClick();
            // The lobby is reached through the Play and Custom Game buttons this time.
            scene.CustomGameButton.DoClick();
            Assert.Equal("Rival", scene.RoomLobby.EastSlots[0].labelPlayerName.Text);

            // When the rival leaves, his slot goes back to the connecting text.
            rival.Disconnect();
            EngineLoop.Frame();
            Assert.Equal(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING), scene.RoomLobby.EastSlots[0].labelPlayerName.Text);
        }
    }
}
