/*
 * Exercises the main menu after login. It covers the header filled from the server profile, state
 * changes back from loading, matchmaking status in the header, going back by button, Escape and
 * pad, the play menu and room lobby, pad section navigation, the Android social login popup and
 * avatar sync. Boot resets the loop and the server and sets Application.platform before the scene
 * is built. LogIn reuses LoginTests.LogIn, so most tests start from the same main menu.
 * ServerProfile creates a server user ahead of login so a test can edit the JSON profile the
 * client later receives. ChildMenu and SectionMenu build extra hidden menus under the main menu.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Profile;
using _GUI._Daikon.Popup;
using Assets._OutGame;
using Assets._Manager;
using Example;
using GameServerStandIn;
using MatchmakingClient;
using Newtonsoft.Json.Linq;
using QuickgameData;
using UnityEngine;
using _GUI._Daikon.Menu.RoomLobby;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        /// <summary>Boots the scene (on the given platform) and runs the first frames.</summary>
        private static BootScene Boot(RuntimePlatform platform = RuntimePlatform.WindowsEditor)
        {
            EngineLoop.Reset();
            GameServer.Reset();
            NetworkManager.isOfflineMode = false;
            // Set before Build, so the Android tests have the platform in place when the scene
            // starts.
            Application.platform = platform;
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            return scene;
        }

        private static BootScene LogIn(string name, BootScene scene = null)
        {
            // Boots only when no scene is passed, so a caller can prepare the server between boot
            // and login.
            return LoginTests.LogIn(scene ?? Boot(), name);
        }

        /// <summary>A user the server already holds, with its profile's fields changed.</summary>
        private static JObject ServerProfile(string name, string deviceId = "another device")
        {
            // LoginByDeviceId appends the user, so it is the last entry. The returned JObject is
            // the node inside the server's user record, so edits to it are what a later login
            // reads.
            GameServer.Instance.LoginByDeviceId(deviceId, name);
            return (JObject)GameServer.Instance.Users[GameServer.Instance.Users.Count - 1]["Profile"];
        }

        private static UIMenu ChildMenu(BootScene scene, string name)
        {
            GameObject go = BootScene.Child(scene.MainMenu.gameObject, name);
            // The object is deactivated and its panel hidden, so the menu starts out of view.
            // Tests activate it before BringIn.
            go.SetActive(false);
            go.AddComponent<dfPanel>().Hide();
            UIMenu menu = go.AddComponent<UIMenu>();
            menu.ParentMenu = scene.MainMenu;
            return menu;
        }

        private static void Press(KeyCode key)
        {
            // Sets the key down and runs one frame so that the menus' input handling sees it.
            Input.SetKeyDown(key);
            EngineLoop.Frame();
        }

        [Fact]
        public void LoginLandsOnTheMainMenuWithTheHeaderFilledFromTheServersProfile()
        {
            BootScene scene = Boot();
            JObject profile = ServerProfile("Aria");
            profile["AccountLevel"] = 3;
            profile["AccountExperience"] = 1200;
            profile["Avatar"] = "avatar_mage";
            // Reagents 0 to 4 get 10, 15, 20, 25 and 31. The header's main resource label shows
            // the third one, 20.
            int[] quantities = { 10, 15, 20, 25, 31 };
            for (int i = 0; i < quantities.Length; i++)
            {
                profile["Reagents"][i]["Quantity"] = quantities[i];
            }
            LogIn("Aria", scene);

            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());
            Assert.Equal("Aria", scene.Header.PlayerNameLabel.Text);
            Assert.Equal("3", scene.Header.PlayerLevelLabel.Text);
            // Level 3 with 1200 experience is expected to show 0.4 on the XP bar, compared to
            // three decimals.
            Assert.Equal(0.4f, scene.Header.PlayerXPProgressBar.Value, 3);
            Assert.Equal("20", scene.Header.resourceMain.Text);
            Assert.Equal("avatar_mage", scene.Header.PlayerAvatar.Texture.name);
            Assert.True(scene.Header.panelPlayer.IsVisible);
            Assert.False(scene.Header.panelMatchmaking.IsVisible);
            // No exception may have been caught during any frame.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void BackFromTheLoadingStateTheMenuChangeIsRaisedFromNone()
        {
            BootScene scene = LogIn("Aria");
            var changes = new List<string>();
            // Going to LoadingGame and back raises a single change, from None to MainMenu. Leaving
            // the main menu therefore clears the current menu.
            UIMenuManager.instance.onMenuChange += (from, to) => changes.Add(from + " > " + to);
            GameStateManager.GoToState(GameStateType.LoadingGame);
            GameStateManager.GoToState(GameStateType.MainMenu);

            Assert.Equal(new[] { "None > MainMenu" }, changes);
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());
        }

        [Fact]
        public void MainMenuWithoutAUserGoesToTheConnectingState()
        {
            BootScene scene = Boot();
            var states = new List<GameStateType>();
            GameStateManager.instance.onStateChanged += states.Add;

            // With no logged-in user, entering MainMenu is expected to pass through ConnectingDB
            // and land on Login, in that order.
            GameStateManager.GoToState(GameStateType.MainMenu);

            Assert.Equal(new[] { GameStateType.MainMenu, GameStateType.ConnectingDB, GameStateType.Login }, states);
            Assert.Equal("[Login screen]", scene.Describe());
        }

        [Fact]
        public void HeaderSwitchesToMatchmakingCountsTheWaitDownAndCancels()
        {
            BootScene scene = LogIn("Aria");
            QuickGameClient.Instance.Search();
            scene.Header.SwitchType(UIHeaderType.Matchmaking);

            Assert.False(scene.Header.panelPlayer.IsVisible);
            Assert.False(scene.Navigation.BackButton.IsVisible);
            Assert.Equal("Searching for a match...", scene.Header.labelText.Text);
            // Until a status arrives, the ETA shows a placeholder.
            Assert.Equal("ETA: --:--", scene.Header.labelETAText.Text);

            // A SEARCHING status with 65 s, followed by 2.05 s of frames, counts the wait down to
            // 63 s, shown as 01:03.
            QuickGameClient.Instance.ReceiveStatus(QuickgameStatus.SEARCHING, 65);
            EngineLoop.Run(2.05f);
            Assert.Equal("ETA: 01:03", scene.Header.labelETAText.Text);

            // SERVER_FULL is sent twice with a frame between. The header then shows the
            // full-servers text and the value 4 as the queue place.
            QuickGameClient.Instance.ReceiveStatus(QuickgameStatus.SERVER_FULL, 4);
            EngineLoop.Frame();
            QuickGameClient.Instance.ReceiveStatus(QuickgameStatus.SERVER_FULL, 4);
            Assert.Equal("All servers are full at the moment...", scene.Header.labelText.Text);
            Assert.Equal("Your place in queue: 4", scene.Header.labelETAText.Text);

            // Cancelling stops the search and brings back the player panel and the back button
            // that matchmaking hid.
            scene.Header.CancelMatchmakingButton.DoMouseDown();
            Assert.False(QuickGameClient.Instance.IsSearching);
            Assert.True(scene.Header.panelPlayer.IsVisible);
            Assert.False(scene.Header.panelMatchmaking.IsVisible);
            Assert.True(scene.Navigation.BackButton.IsVisible);
        }

        [Fact]
        public void BackButtonAndEscapeBringInThePreviousMenu()
        {
            BootScene scene = LogIn("Aria");
            UIMenu details = ChildMenu(scene, "Details");
            details.gameObject.SetActive(true);
            // The play menu is brought in before details, so it is the menu that going back
            // returns to.
            scene.PlayMenu.BringIn();
            details.BringIn();

            scene.Navigation.BackButton.DoMouseDown();
            Assert.True(scene.PlayMenu.IsVisible);
            Assert.False(details.IsVisible);

            details.BringIn();
            // Escape must do the same as the back button and raise no exception.
            Press(KeyCode.Escape);
            Assert.True(scene.PlayMenu.IsVisible);
            Assert.False(details.IsVisible);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PlayMenuSearchesAQuickGameOrOpensTheLobbyWhoseStartPlaysTheChosenHero()
        {
            BootScene scene = LogIn("Aria");
            // When the Game level loads, a match scene is built so that the lobby's start can
            // reach PlayingGame.
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    MatchScene.Build();
                }
            };
            // Leaving for the profile and pressing Play returns to the play screen.
            scene.ProfileButton.DoClick();
            scene.PlayButton.DoClick();
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());

            scene.QuickGameButton.DoClick();
            // FAKE_SEARCHING shows the extending-search text.
            QuickGameClient.Instance.ReceiveStatus(QuickgameStatus.FAKE_SEARCHING, 30);
            Assert.Equal("Extending search for a match...", scene.Header.labelText.Text);
            scene.Header.CancelMatchmakingButton.DoMouseDown();
            Assert.False(QuickGameClient.Instance.IsSearching);

            scene.CustomGameButton.DoClick();
            Assert.Equal("[RoomLobby screen]", scene.Describe());
            Assert.Equal(3, scene.RoomLobby.ChampionCards.Count);
            Assert.True(scene.RoomLobby.startButton.IsVisible);
            // The second of three cards is chosen, so the local hero is expected to be Dryad.
            scene.RoomLobby.ChampionCards[1].DoClick();
            scene.RoomLobby.startButton.DoClick();
            EngineLoop.Run(0.1f);
            Assert.Equal(GameStateType.PlayingGame, GameStateManager.Current.Type);
            Assert.Equal("Dryad", PlayerManager.instance.LocalHero.EntityName);
        }

        [Fact]
        public void OnThePadTheLobbyRingsTheChampionCardsFromTheLastAndItsNextSectionIsTheStartButton()
        {
            BootScene scene = LogIn("Aria");
            // On the pad, opening the lobby focuses the last card. The first card's left neighbour
            // is also the last card, so the cards wrap.
            InputManager.InputType = InputType.Pad;
            scene.CustomGameButton.DoClick();
            EngineLoop.Frame();
            List<dfControl> cards = scene.RoomLobby.ChampionCards;
            Assert.Same(cards[2], dfGUIManager.ActiveControl);
            Assert.Same(cards[2], cards[0].GetComponent<UISectionControl>().SelectOnLeft);

            // JoystickButton0 moves to the next section, which holds the start button.
            Press(KeyCode.JoystickButton0);
            Assert.Same(scene.RoomLobby.startButton, dfGUIManager.ActiveControl);
        }

        [Fact]
        public void InTheLobbyEscapeGoesBackAndOnThePadBFirstReturnsToTheCardsThenGoesBack()
        {
            BootScene scene = LogIn("Aria");
            scene.CustomGameButton.DoClick();
            EngineLoop.Frame();
            // With the default input, Escape leaves the lobby for the play screen.
            Press(KeyCode.Escape);
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());

            InputManager.InputType = InputType.Pad;
            scene.CustomGameButton.DoClick();
            EngineLoop.Frame();
            UIRoomLobbySectionNavigation sections = scene.RoomLobby.GetComponent<UIRoomLobbySectionNavigation>();
            // On the pad, the first JoystickButton1 only steps from section 1 back to 0 and stays
            // in the lobby. The second press leaves the lobby.
            Press(KeyCode.JoystickButton0);
            Assert.Equal(1, sections.CurrentSection);
            Press(KeyCode.JoystickButton1);
            Assert.Equal(0, sections.CurrentSection);
            Assert.Equal("[RoomLobby screen]", scene.Describe());
            Press(KeyCode.JoystickButton1);
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());
        }

        [Fact]
        public void BackFromTheRoomLobbyReturnsToThePlayMenuKeepingTheHistory()
        {
            BootScene scene = LogIn("Aria");
            UIMenu details = ChildMenu(scene, "Details");
            details.gameObject.SetActive(true);
            details.BringIn();
            // The lobby is reached from details, yet its back must lead to the play menu.
            UIMenuManager.GoToMenu(UIMenuType.RoomLobby);
            Assert.Equal("[RoomLobby screen]", scene.Describe());

            // The lobby's own back button leaves the play menu on top of the history and clears
            // BackToPlayMenu, so the main back button then shows the play screen.
            scene.LobbyNavigation.BackButton.DoMouseDown();
            Assert.Same(scene.PlayMenu, scene.Navigation.LastPushed());
            Assert.False(UIRoomLobbyNavigation.BackToPlayMenu);
            scene.Navigation.BackButton.DoMouseDown();
            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());

            details.BringIn();
            UIMenuManager.GoToMenu(UIMenuType.RoomLobby);
            // Going from the lobby straight to MainMenu empties the history, so LastPushed returns
            // null.
            UIMenuManager.GoToMenu(UIMenuType.MainMenu);
            Assert.Null(scene.Navigation.LastPushed());
        }

        [Fact]
        public void BackIsRefusedWhileDraggingOrUnderADialogAndLeavesMatchmakingFirst()
        {
            BootScene scene = LogIn("Aria");
            UIMenu details = ChildMenu(scene, "Details");
            details.gameObject.SetActive(true);
            scene.PlayMenu.BringIn();
            details.BringIn();

            // While an item is being dragged, back does nothing.
            EquipmentMenu.instance.CurrentDraggingItem = new Galmetec.ServerEngine.Client.Model.Item();
            scene.Navigation.BackButton.DoMouseDown();
            Assert.True(details.IsVisible);
            EquipmentMenu.instance.CurrentDraggingItem = null;

            // An open dialog blocks Escape as well.
            scene.Dialog.Show("Hello", UIDialog.DialogType.OK);
            Press(KeyCode.Escape);
            Assert.True(details.IsVisible);
            scene.Dialog.Hide();

            // During matchmaking the first Escape only cancels the search and restores the player
            // header, and details stays open. Only the next Escape goes back.
            QuickGameClient.Instance.Search();
            scene.Header.SwitchType(UIHeaderType.Matchmaking);
            Press(KeyCode.Escape);
            Assert.False(QuickGameClient.Instance.IsSearching);
            Assert.Equal(UIHeaderType.Player, scene.Header.CurrentType);
            Assert.True(details.IsVisible);

            Press(KeyCode.Escape);
            Assert.True(scene.PlayMenu.IsVisible);
        }

        /// <summary>A child menu of the main menu with two sections of one button each, on the pad.</summary>
        private static UISectionNavigation SectionMenu(BootScene scene, out dfButton[] buttons)
        {
            InputManager.InputType = InputType.Pad;
            UIMenu menu = ChildMenu(scene, "Sections");
            UISectionNavigation navigation = menu.gameObject.AddComponent<UISectionNavigation>();
            // The lists of extra section-change buttons stay empty. The tests move between
            // sections with JoystickButton0 and JoystickButton1.
            navigation.PreviousSectionButtonTypes = new List<PadController.ControllerButtons>();
            navigation.NextSectionButtonTypes = new List<PadController.ControllerButtons>();
            navigation.sections = new UISection[2];
            buttons = new dfButton[2];
            for (int i = 0; i < 2; i++)
            {
                navigation.sections[i] = BootScene.Child(menu.gameObject, "Section" + i).AddComponent<UISection>();
                buttons[i] = BootScene.Child(navigation.sections[i].gameObject, "Button").AddComponent<dfButton>();
                // Each section's selectedChild is the control that gets focus when that section is
                // entered.
                navigation.sections[i].selectedChild = buttons[i].gameObject.AddComponent<UISectionControl>();
            }
            menu.gameObject.SetActive(true);
            menu.BringIn();
            return navigation;
        }

        [Fact]
        public void PadButtonsMoveToTheNextAndPreviousSection()
        {
            BootScene scene = LogIn("Aria");
            UISectionNavigation navigation = SectionMenu(scene, out dfButton[] buttons);
            dfControl left = null;
            // The handler receives the control being left, which must be the second button.
            navigation.onMoveToPreviousSection += control => left = control;

            Press(KeyCode.JoystickButton0);
            Assert.Equal(1, navigation.CurrentSection);
            Assert.Same(buttons[1], dfGUIManager.ActiveControl);

            Press(KeyCode.JoystickButton1);
            Assert.Equal(0, navigation.CurrentSection);
            Assert.Same(buttons[0], dfGUIManager.ActiveControl);
            Assert.Same(buttons[1], left);
            Assert.True(navigation.Menu.IsVisible);
        }

        [Fact]
        public void ComingBackToAMenuStartsAtItsFirstSectionSoBackLeavesIt()
        {
            BootScene scene = LogIn("Aria");
            scene.PlayMenu.BringIn();
            UISectionNavigation navigation = SectionMenu(scene, out dfButton[] buttons);
            // After moving to section 1, opening details and going back, the section menu restarts
            // at section 0. The next JoystickButton1 then leaves it for the play menu.
            Press(KeyCode.JoystickButton0);
            UIMenu details = ChildMenu(scene, "Details");
            details.gameObject.SetActive(true);
            details.BringIn();
            scene.Navigation.GoBack();

            Assert.Equal(0, navigation.CurrentSection);
            Press(KeyCode.JoystickButton1);
            Assert.True(scene.PlayMenu.IsVisible);
            Assert.False(navigation.Menu.IsVisible);
        }

        [Fact]
        public void ShoulderButtonsCycleTheCharacterPagesFilterTabsAndWrapAround()
        {
            // Open gives a scene with the character menu shown. JoystickButton4 leaves only the
            // right tab checked, and JoystickButton5 then leaves only the left one checked.
            BootScene scene = EquipmentTests.Open();
            InputManager.InputType = InputType.Pad;
            FilterPanel tabs = scene.CharacterMenu.filterPanel;

            Press(KeyCode.JoystickButton4);
            Assert.Equal(new[] { false, false, true }, new[] { tabs.leftFilter.IsChecked, tabs.middleFilter.IsChecked, tabs.rightFilter.IsChecked });
            Press(KeyCode.JoystickButton5);
            Assert.Equal(new[] { true, false, false }, new[] { tabs.leftFilter.IsChecked, tabs.middleFilter.IsChecked, tabs.rightFilter.IsChecked });
        }

        [Fact]
        public void AtAccountLevelTwoTheSocialLoginIsOfferedOnceAndARefusedSignInKeepsTheSession()
        {
            // On Android, logging in at account level 2 shows the game services popup and clears
            // ShowPopupLevelUp, so it is offered once.
            BootScene scene = Boot(RuntimePlatform.Android);
            ServerProfile("Aria")["AccountLevel"] = 2;
            LogIn("Aria", scene);

            Assert.True(scene.Popup.IsVisible);
            Assert.Equal(UIPopup.PopupType.GAMESERVICES_LOGIN_LEVELUP, scene.Popup.CurrentPopupType);
            Assert.False(PlayerAccount.ShowPopupLevelUp);

            // Accepting shows the connecting popup. The sign-in is refused, the popup closes,
            // UseSocial stays off, and the session and profile remain.
            scene.Popup.Buttons[0].DoClick();
            Assert.Equal(UIPopup.PopupType.CONNECTING_GAMESERVICES, scene.Popup.CurrentPopupType);
            EngineLoop.Run(0.1f);
            Assert.False(scene.Popup.IsVisible);
            Assert.False(PlayerAccount.UseSocial);
            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            Assert.Equal("Aria", ServiceManager.OutGameUserProfile.Username);

            // Showing the main menu again does not bring the popup back.
            scene.MainMenu.Show();
            Assert.False(scene.Popup.IsVisible);
        }

        [Fact]
        public void RefusedSocialSignInFallsBackToTheDeviceLogin()
        {
            EngineLoop.Reset();
            GameServer.Reset();
            NetworkManager.isOfflineMode = false;
            // The server user has this device's UUID. With no name typed, the Android boot is
            // expected to fall back to the device login and reach the main menu within 0.2 s.
            ServerProfile("Aria", PlayerAccount.PlayerUUID);
            Application.platform = RuntimePlatform.Android;
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.2f);

            Assert.Equal("[MainMenu screen] [Play screen]", scene.Describe());
            Assert.Equal("Aria", scene.Header.PlayerNameLabel.Text);
            Assert.False(PlayerAccount.UseSocial);
        }

        [Fact]
        public void ChosenAvatarIsSyncedToTheServerAndRevertedWhenRefused()
        {
            BootScene scene = LogIn("Aria");
            AvatarManager avatars = AvatarManager.instance;
            avatars.CurrentAvatar = avatars.GetAvatarByName("avatar_mage");
            Assert.Equal("avatar_mage", scene.Header.PlayerAvatar.Texture.name);

            // After 5.1 s of frames the chosen avatar is in the server profile.
            EngineLoop.Run(5.1f);
            Assert.Equal("avatar_mage", (string)GameServer.Instance.Users[0]["Profile"]["Avatar"]);

            // With the server's users cleared the next sync is refused. After the same wait, the
            // avatar and the header revert to the last synced one.
            GameServer.Instance.Users.Clear();
            avatars.CurrentAvatar = avatars.GetAvatarByName("avatar_knight");
            Assert.Equal("avatar_knight", scene.Header.PlayerAvatar.Texture.name);
            EngineLoop.Run(5.1f);
            Assert.Equal("avatar_mage", avatars.CurrentAvatar.AvatarId);
            Assert.Equal("avatar_mage", scene.Header.PlayerAvatar.Texture.name);
        }
    }
}
