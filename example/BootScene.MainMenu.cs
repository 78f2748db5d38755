/*
 * Builds the managers and the main menu tree (header, navigation, mini friends, play menu,
 * popups), and holds the Element and Control helpers that every Build method in the class uses.
 * BuildMainMenu sets MainMenu, Header, Header.panelPlayer, MiniFriends and TutorialPopup, which
 * BuildFriends, BuildProfile and BuildRank read, so it must run before them. The popups are added
 * beside scene.Popup, so that object needs a parent. DescribeHeader reads the header's player
 * panel back as text.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Popup;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The main menu of the boot scene: the header (the player's panel and the matchmaking panel,
    /// with the back navigation), the friends panel, the play button and the play menu (its first
    /// child: quick game, custom game), with the managers they call and the popups of the common
    /// layout.
    /// </summary>
    public partial class BootScene
    {
        public UIMainMenu MainMenu;
        public UIHeader Header;
        public UIMenuNavigation Navigation;
        public UIPlayMenu PlayMenu;
        public dfButton PlayButton;
        public dfButton QuickGameButton;
        public dfButton CustomGameButton;
        public UIMiniFriendsMenu MiniFriends;
        public UITutorialPopup TutorialPopup;

        private static void BuildMainMenu(BootScene scene)
        {
            // Each manager gets its own child under Root, named after its type.
            foreach (var manager in new[] { typeof(SocialManager), typeof(AvatarManager), typeof(TextureManager), typeof(InputManager), typeof(InputController), typeof(NetworkManager) })
            {
                Child(scene.Root, manager.Name).AddComponent(manager);
            }
            // Searches inactive objects too, and gives the avatar manager an empty avatar list.
            scene.Root.GetComponentInChildren<AvatarManager>(true).AvailableAvatars = new List<AvatarModel>();

            UIMainMenu main = scene.MainMenu = Menu<UIMainMenu>(scene, UIMenuType.MainMenu, GameStateType.MainMenu);
            // The same UIHeader is stored in both main.Header and scene.Header.
            UIHeader header = main.Header = scene.Header = Element<UIHeader>(main, "Header");
            header.panelPlayer = Control<dfPanel>(header, "Player");
            header.PlayerNameLabel = Control<dfLabel>(header.panelPlayer, "Name");
            header.PlayerLevelLabel = Control<dfLabel>(header.panelPlayer, "Level");
            header.PlayerXPProgressBar = Control<dfProgressBar>(header.panelPlayer, "Experience");
            header.PlayerAvatar = Control<dfTextureSprite>(header.panelPlayer, "Avatar");
            header.resourceMain = Control<dfLabel>(header.panelPlayer, "Reagents");
            header.WinsLabel = Control<dfLabel>(header.panelPlayer, "Wins");
            header.GamesLabel = Control<dfLabel>(header.panelPlayer, "Games");
            header.panelMatchmaking = Control<dfPanel>(header, "Matchmaking");
            header.labelText = Control<dfLabel>(header.panelMatchmaking, "Status");
            header.labelETAText = Control<dfLabel>(header.panelMatchmaking, "ETA");
            header.CancelMatchmakingButton = Control<dfButton>(header.panelMatchmaking, "Cancel");

            // One navigation element is shared by the main menu, the header and the scene, and its
            // back button returns through the main menu.
            UIMenuNavigation navigation = main.Navigation = header.navigation = scene.Navigation = Element<UIMenuNavigation>(header, "Navigation");
            navigation.Menu = main;
            navigation.BackButton = Control<dfButton>(navigation, "Back");

            scene.MiniFriends = Element<UIMiniFriendsMenu>(main, "MiniFriends");
            scene.MiniFriends.MiniFriendsMenuContainer = Control<dfPanel>(scene.MiniFriends, "Container");

            // The play menu is the main menu's child and its InitialChild.
            scene.PlayMenu = Menu<UIPlayMenu>(scene, UIMenuType.Play, GameStateType.MainMenu);
            scene.PlayMenu.ParentMenu = main;
            main.InitialChild = scene.PlayMenu;
            scene.PlayButton = Control<dfButton>(main, "Play");
            // Opens the play menu by its type through UIMenuManager, not through the PlayMenu
            // reference.
            scene.PlayButton.Click += (control, args) => UIMenuManager.GoToMenu(UIMenuType.Play);
            scene.QuickGameButton = Control<dfButton>(scene.PlayMenu, "QuickGame");
            scene.QuickGameButton.Click += scene.PlayMenu.OnQuickGameClick;
            scene.CustomGameButton = Control<dfButton>(scene.PlayMenu, "CustomGame");
            scene.CustomGameButton.Click += scene.PlayMenu.OnCustomGameClick;

            // The popups become siblings of scene.Popup under its parent.
            Component common = scene.Popup.transform.parent;
            // The component added is the Assets._OutGame popup type; BuildProfile casts the field
            // back to that type to set its text and OK button.
            scene.TutorialPopup = Element<Assets._OutGame._GUI._Daikon.Popup.UITutorialPopup>(common, "TutorialPopup");
            scene.TutorialPopup.Control.Hide();
            // Both popups start hidden, and the connecting dialog is not kept in any field.
            Element<UIFriendsConnectingDialog>(common, "FriendsConnecting").Control.Hide();
        }

        private static T Element<T>(Component parent, string name) where T : Component
        {
            // Every element gets a dfPanel before T, so its object always carries a control beside
            // the component.
            GameObject go = Child(parent.gameObject, name);
            go.AddComponent<dfPanel>();
            return go.AddComponent<T>();
        }

        internal static T Control<T>(Component parent, string name) where T : dfControl
        {
            // Unlike Element, no panel is added here; the control T is the only component on the
            // new child.
            return Child(parent.gameObject, name).AddComponent<T>();
        }

        /// <summary>The header's player panel as the player sees it.</summary>
        public string DescribeHeader()
        {
            UIHeader header = Header;
            // Experience is the bar's value times 100, rounded, so 0.456 reads "46% of the level";
            // a missing avatar texture reads "none".
            return header.PlayerNameLabel.Text + ", level " + header.PlayerLevelLabel.Text
                + ", experience " + (header.PlayerXPProgressBar.Value * 100f).ToString("0") + "% of the level"
                + ", reagents " + header.resourceMain.Text
                + ", avatar " + (header.PlayerAvatar.Texture == null ? "none" : header.PlayerAvatar.Texture.name);
        }
    }
}
