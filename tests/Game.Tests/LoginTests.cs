/*
 * Drives the login screen through the static engine loop and the in-process game server. It checks
 * that a typed name logs in and reaches the main menu, that an empty name is refused, and how the
 * quit prompt, Escape and menu switching behave. Boot resets the loop and the server and runs 0.1
 * s of frames so the scene settles on its login state. LogIn types a name, clicks OK and runs 0.2
 * s so the server's reply is handled. It is internal so that MainMenuTests can reuse it.
 */
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._Manager;
using Example;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        private static BootScene Boot()
        {
            EngineLoop.Reset();
            GameServer.Reset();
            NetworkManager.isOfflineMode = false;
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            return scene;
        }

        /// <summary>Types the name on the login screen, clicks OK and runs until the server has answered.</summary>
        internal static BootScene LogIn(BootScene scene, string name)
        {
            scene.Login.textFieldUsernameMobile.Text = name;
            scene.Login.buttonOK.DoClick();
            // The assertions after LogIn run only once these frames are done, so the reply and the
            // state change are expected within 0.2 s.
            EngineLoop.Run(0.2f);
            return scene;
        }

        [Fact]
        public void LoginScreenSuggestsAName()
        {
            BootScene scene = Boot();

            Assert.Equal(GameStateType.Login, GameStateManager.Current.Type);
            Assert.True(scene.Login.IsVisible);
            Assert.True(scene.Login.panelMobile.IsVisible);
            // The suggested name is "Player" followed by exactly seven digits.
            Assert.Matches("^Player[0-9]{7}$", scene.Login.textFieldUsernameMobile.Text);
        }

        [Fact]
        public void TypedNameLogsInThroughTheServerAndReachesTheMainMenu()
        {
            BootScene scene = LogIn(Boot(), "Aria");

            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            Assert.Equal("Aria", ServiceManager.OutGameUserProfile.Username);
            // The profile and the session user share one user id, and a single login leaves
            // exactly one user on the server.
            Assert.Equal(ServiceManager.User.UserId, ServiceManager.OutGameUserProfile.UserId);
            Assert.Single(GameServer.Instance.Users);
            Assert.False(scene.Popup.IsVisible);
            Assert.False(scene.Login.IsVisible);
            Assert.True(scene.MainMenu.IsVisible);
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            BootScene scene = LogIn(Boot(), "");

            Assert.Equal(GameStateType.Login, GameStateManager.Current.Type);
            Assert.True(scene.Login.IsVisible);
            // An empty name never reaches the server: no user is set and the server's user list
            // stays empty.
            Assert.Null(ServiceManager.User);
            Assert.Empty(GameServer.Instance.Users);
        }

        [Fact]
        public void QuitPromptOnTheLoginScreenQuitsOnYes()
        {
            BootScene scene = Boot();
            scene.Login.ToggleQuitGame();

            Assert.True(scene.Popup.IsVisible);
            Assert.Equal(_GUI._Daikon.Popup.UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, scene.Popup.CurrentPopupType);
            // Buttons[0] answers yes, which sets QuitRequested and hides the popup.
            scene.Popup.Buttons[0].DoClick();
            Assert.True(EngineLoop.QuitRequested);
            Assert.False(scene.Popup.IsVisible);
        }

        [Fact]
        public void EscapeOnTheLoginScreenOpensTheQuitPrompt()
        {
            BootScene scene = Boot();
            Input.SetKeyDown(KeyCode.Escape);
            EngineLoop.Frame();

            // Describe lists the screen and then the popup's text, which must be the localized
            // quit question.
            Assert.Equal("[Login screen] [popup: " + LanguageManager.GetLocalizedString(LocalizationKey.POPUP_DO_YOU_WANT_TO_QUIT) + "]", scene.Describe());
        }

        [Fact]
        public void QuitPromptNoClosesItAndKeepsTheProgramRunning()
        {
            BootScene scene = Boot();
            scene.Login.ToggleQuitGame();
            // Buttons[1] answers no, which only closes the prompt.
            scene.Popup.Buttons[1].DoClick();

            Assert.False(EngineLoop.QuitRequested);
            Assert.False(scene.Popup.IsVisible);
            Assert.True(scene.Login.IsVisible);
        }

        [Fact]
        public void GoToMenuBringsInTheMenuOfThatTypeAndRaisesItsEvents()
        {
            BootScene scene = Boot();
            var credits = BootScene.Child(scene.MenuLayout.gameObject, "Credits");
            credits.AddComponent<dfPanel>().Hide();
            // The Credits menu is registered in menuItems with its panel hidden, so that GoToMenu
            // can find it by type and bring it in.
            scene.MenuLayout.menuItems.Add(new UIMenuItem { Type = UIMenuType.Credits, Menu = credits.AddComponent<UICredits>() });
            UIMenuType changed = UIMenuType.None;
            UIMenuType from = UIMenuType.None;
            UIMenuManager.instance.onMenuChanged += type => changed = type;
            // onMenuChanged receives the new type, and onMenuChange receives the previous and next
            // types. The previous one here must be Login.
            UIMenuManager.instance.onMenuChange += (previous, next) => from = previous;

            UIMenu menu = UIMenuManager.GoToMenu(UIMenuType.Credits);

            Assert.IsType<UICredits>(menu);
            Assert.True(menu.IsVisible);
            Assert.Equal(UIMenuType.Credits, changed);
            Assert.Equal(UIMenuType.Login, from);
            // No menu is registered for None, so GoToMenu returns null.
            Assert.Null(UIMenuManager.GoToMenu(UIMenuType.None));
        }
    }
}
