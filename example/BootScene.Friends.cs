/*
 * Builds the friends, mini friends, account and room lobby trees under the boot scene, and then
 * reads them back as text. BuildFriends attaches components to named children through Element,
 * Control and Template and fills each menu's fields with them. It reads scene.Root,
 * scene.MainMenu, scene.Header.panelPlayer and scene.MiniFriends, so BuildMainMenu must have set
 * those first. Row templates stay inactive, and only their copies become live rows. The Describe
 * methods read only label texts and visibility, and they assume BuildFriends has already filled
 * the fields they touch.
 */
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.RoomLobby;
using Assets._GUI._Daikon.Menu.Account;
using Assets._GUI._Daikon.Menu.Friends;
using Assets._Network;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The friends and the room lobby of the boot scene: the chat client; in the main menu the
    /// friends panel (friends, invitations, search) and the mini friends' rows (opened by the
    /// header's friends button), with the rows' templates; a player's profile page with its stats
    /// rows; the room lobby with three slots per team, and the pad's two sections: the champion
    /// cards' list, and the start button with the ready button (hidden).
    /// </summary>
    public partial class BootScene
    {
        /// <summary>
        /// Set once by BuildFriends and read later by the Describe methods.
        /// </summary>
        public UIFriendsMenu Friends;
        /// <summary>
        /// Lives in the header's player panel rather than in the friends panel, and opens or closes
        /// the mini friends' rows.
        /// </summary>
        public dfButton FriendsButton;
        public UIAccountMenu Account;
        public UIRoomLobby RoomLobby;
        public UIRoomLobbyNavigation LobbyNavigation;

        private static void BuildFriends(BootScene scene)
        {
            // The XmppClient gets its own child under Root and is not kept in any field here.
            Child(scene.Root, "XmppClient").AddComponent<XmppClient>();
            // An element of the main menu, so scene.MainMenu must already exist; the panel's three
            // scroll lists and search controls are its named children.
            UIFriendsMenu friends = scene.Friends = Element<UIFriendsMenu>(scene.MainMenu, "Friends");
            friends.FriendsList = Control<dfScrollPanel>(friends, "FriendsList");
            friends.InvitationsList = Control<dfScrollPanel>(friends, "Invitations");
            friends.SearchResults = Control<dfScrollPanel>(friends, "SearchResults");
            friends.SearchTextbox = Control<dfTextbox>(friends, "Search");
            friends.SearchButton = Control<dfButton>(friends, "SearchButton");

            // The friend row template is inactive, and each of its controls is a named child of
            // the row.
            FriendsActivity friend = friends.FriendItemPrefab = Template<FriendsActivity>(friends, "FriendRow");
            friend.AvatarIcon = Control<dfTextureSprite>(friend, "Avatar");
            friend.NameLabel = Control<dfLabel>(friend, "Name");
            friend.ActiveStatusControl = Control<dfPanel>(friend, "Status");
            friend.StatusLabel = Control<dfLabel>(friend, "StatusLabel");
            friend.RemoveFriendButton = Control<dfButton>(friend, "Remove");
            friend.OnlineIcon = Control<dfSprite>(friend, "Online");
            friend.InGameIcon = Control<dfSprite>(friend, "InGame");
            friend.Level = Control<dfLabel>(friend, "Level");
            friend.ProfileButton = Control<dfButton>(friend, "Profile");
            friend.Preloader = Control<dfSprite>(friend, "Preloader");

            // The invitation row template is built the same way: inactive, with its buttons,
            // labels and avatar as named children.
            BecomeFriendInvitationListItem invitation = friends.InvitationItemPrefab = Template<BecomeFriendInvitationListItem>(friends, "InvitationRow");
            invitation.AcceptButton = Control<dfButton>(invitation, "Accept");
            invitation.DeclineButton = Control<dfButton>(invitation, "Decline");
            invitation.UsernameLabel = Control<dfLabel>(invitation, "Name");
            invitation.Level = Control<dfLabel>(invitation, "Level");
            invitation.IconTextureSprite = Control<dfTextureSprite>(invitation, "Avatar");
            invitation.Preloader = Control<dfSprite>(invitation, "Preloader");

            // The search result row carries three relation marks (add friend, pending, already
            // friend) next to its invite button.
            FriendSearchAcceptListItem found = friends.SearchItemPrefab = Template<FriendSearchAcceptListItem>(friends, "SearchRow");
            found.AvatarIcon = Control<dfTextureSprite>(found, "Avatar");
            found.PlayerName = Control<dfLabel>(found, "Name");
            found.Level = Control<dfLabel>(found, "Level");
            found.InviteButton = Control<dfButton>(found, "Invite");
            found.AddFriendIcon = Control<dfSprite>(found, "AddFriend");
            found.PendingInvitationIcon = Control<dfSprite>(found, "Pending");
            found.IsYourFriendIcon = Control<dfSprite>(found, "Friend");
            found.TextNotification = Control<dfLabel>(found, "Notification");
            found.OnlineStatusPanel = Control<dfPanel>(found, "StatusPanel");
            // The status label and the three status sprites are children of OnlineStatusPanel, not
            // of the row itself.
            found.PlayerStatusLabel = Control<dfLabel>(found.OnlineStatusPanel, "Status");
            found.OnlineStatusControl = Control<dfSprite>(found.OnlineStatusPanel, "Online");
            found.InGameStatusControl = Control<dfSprite>(found.OnlineStatusPanel, "InGame");
            found.OfflineStatusControl = Control<dfSprite>(found.OnlineStatusPanel, "Offline");

            // Needs Header.panelPlayer from BuildMainMenu, or this lookup has no parent to attach
            // to.
            scene.FriendsButton = Control<dfButton>(scene.Header.panelPlayer, "Friends");
            // The lambda captures scene and reads scene.MiniFriends at click time, so each click
            // toggles whatever MiniFriends holds then.
            scene.FriendsButton.Click += (control, args) => scene.MiniFriends.Toggle();
            // The mini row template is a child of MiniFriends itself, not of the friends panel.
            MiniFriendActivity mini = scene.MiniFriends.FriendItemPrefab = Template<MiniFriendActivity>(scene.MiniFriends, "FriendRow");
            mini.FriendNameLabel = Control<dfLabel>(mini, "Name");
            mini.ActiveIconControl = Control<dfSprite>(mini, "Active");
            mini.InGameIconControl = Control<dfSprite>(mini, "InGameMark");
            mini.onlineIcon = Control<dfSprite>(mini, "Online");
            mini.ingameIcon = Control<dfSprite>(mini, "InGame");
            mini.inpartyIcon = Control<dfSprite>(mini, "InParty");

            // Registered as the Account menu for the main menu state, with the main menu as its
            // parent.
            UIAccountMenu account = scene.Account = Menu<UIAccountMenu>(scene, UIMenuType.Account, GameStateType.MainMenu);
            account.ParentMenu = scene.MainMenu;
            account.NameLabel = Control<dfLabel>(account, "Name");
            account.LevelLabel = Control<dfLabel>(account, "Level");
            account.Avatar = Control<dfTextureSprite>(account, "Avatar");
            account.StatsList = Control<dfScrollPanel>(account, "Stats");
            // The stats row is kept under an inactive Prefabs child rather than being deactivated
            // itself, and StatsItemPrefab stores its GameObject, not the component.
            GameObject prefabs = Child(account.gameObject, "Prefabs");
            prefabs.SetActive(false);
            UIAccountStatsItem stats = Element<UIAccountStatsItem>(prefabs.transform, "StatsRow");
            stats.nameLabel = Control<dfLabel>(stats, "Name");
            stats.valueLabel = Control<dfLabel>(stats, "Value");
            // Moves the value label 300 units to the right inside its row, so the value no longer
            // sits at the same spot as the name.
            stats.valueLabel.RelativePosition = new Vector3(300, 0);
            account.StatsItemPrefab = stats.gameObject;

            // The lobby is its own menu for the main menu state; its back navigation is a child
            // element that points back at it.
            UIRoomLobby lobby = scene.RoomLobby = Menu<UIRoomLobby>(scene, UIMenuType.RoomLobby, GameStateType.MainMenu);
            UIRoomLobbyNavigation lobbyNavigation = scene.LobbyNavigation = Element<UIRoomLobbyNavigation>(lobby, "Navigation");
            lobbyNavigation.Menu = lobby;
            lobbyNavigation.BackButton = Control<dfButton>(lobbyNavigation, "Back");
            lobby.ChampionCardsScrollList = Control<dfScrollPanel>(lobby, "ChampionCards");
            UISection lobbyButtons = Element<UISection>(lobby, "Buttons");
            lobby.startButton = Control<dfButton>(lobbyButtons, "Start");
            // Start is wired straight to the lobby's handler, and Ready starts hidden, so a fresh
            // lobby shows only Start.
            lobby.startButton.Click += lobby.OnStartClick;
            lobby.readyButton = Control<dfButton>(lobbyButtons, "Ready");
            lobby.readyButton.Hide();
            // Both buttons carry a UISectionControl, as they belong to the Buttons section listed
            // below.
            lobby.startButton.gameObject.AddComponent<UISectionControl>();
            lobby.readyButton.gameObject.AddComponent<UISectionControl>();
            UIRoomLobbySectionNavigation lobbySections = lobby.gameObject.AddComponent<UIRoomLobbySectionNavigation>();
            // The sections are ordered cards list first, buttons second; the cards list gets its
            // UISection here, while lobbyButtons was built as one.
            lobbySections.sections = new[] { lobby.ChampionCardsScrollList.gameObject.AddComponent<UISection>(), lobbyButtons };
            // Both lists are empty, so no pad button is listed for stepping between the two
            // sections.
            lobbySections.PreviousSectionButtonTypes = new List<PadController.ControllerButtons>();
            lobbySections.NextSectionButtonTypes = new List<PadController.ControllerButtons>();
            // One atlas is shared by every slot's name label.
            dfAtlas atlas = Child(lobby.gameObject, "MenuAtlas").AddComponent<dfAtlas>();
            atlas.name = "MenuAtlas";
            // Builds 2 × SlotsPerTeam slots, where the first SlotsPerTeam go west and the rest go
            // east; with 3 per team, Slot0–Slot2 are west and Slot3–Slot5 are east.
            for (int i = 0; i < 2 * RoomLobbyLogic.SlotsPerTeam; i++)
            {
                PlayerLobbyListItemDaikon slot = Element<PlayerLobbyListItemDaikon>(lobby, "Slot" + i);
                slot.labelPlayerName = Control<dfLabel>(slot, "Name");
                slot.labelPlayerName.Atlas = atlas;
                slot.avatar = Control<dfTextureSprite>(slot, "Avatar");
                slot.selectedCharBlood = Control<dfSprite>(slot, "Selected");
                slot.BG = Control<dfSprite>(slot, "BG");
                slot.lockedBG = Control<dfSprite>(slot, "Locked");
                (i < RoomLobbyLogic.SlotsPerTeam ? lobby.WestSlots : lobby.EastSlots).Add(slot);
            }
        }

        /// <summary>A row's template, as a prefab: never awake itself; the rows are its copies.</summary>
        private static T Template<T>(Component parent, string name) where T : Component
        {
            // Built like any element, as a dfPanel plus T on a new named child, then switched off.
            T row = Element<T>(parent, name);
            row.gameObject.SetActive(false);
            return row;
        }

        /// <summary>
        /// The friends panel's rows, the invitations and the mini friends' rows as the player sees
        /// them; a row's marks are read from its friend, as the closed panel shows no icon.
        /// </summary>
        public string DescribeFriends()
        {
            // Joins three parts with " | ". GetComponentsInChildren without an argument skips
            // inactive rows. Mini rows come from the container's Controls, and their marks come
            // from m.User. Playing is checked first, so a friend who is both playing and in the
            // party shows "(in game)".
            return "friends: " + string.Join("; ", Friends.FriendsList.GetComponentsInChildren<FriendsActivity>().Select(f => f.NameLabel.Text + " (" + f.StatusLabel.Text + ", level " + f.Level.Text + ")"))
                + " | invitations: " + string.Join(", ", Friends.InvitationsList.GetComponentsInChildren<BecomeFriendInvitationListItem>().Select(i => i.UsernameLabel.Text))
                + " | party panel (" + (MiniFriends.MiniFriendsMenuContainer.IsVisible ? "open" : "closed") + "): " + string.Join(", ", MiniFriends.MiniFriendsMenuContainer.Controls.Select(c => c.GetComponent<MiniFriendActivity>())
                    .Select(m => m.FriendNameLabel.Text + (m.User.Status == XmppStatus.Playing ? " (in game)" : MiniFriends.Party.Contains(m.User) ? " (in party)" : "")));
        }

        /// <summary>A player's profile page as the player sees it: name, level and the stats rows.</summary>
        public string DescribeAccount()
        {
            // Drops trailing dots from each stat name, so a row "Wins..." with value "12" reads
            // "Wins 12".
            return Account.NameLabel.Text + ", level " + Account.LevelLabel.Text + " | " + string.Join(", ", Account.StatsList.Controls.Select(c => c.GetComponent<UIAccountStatsItem>())
                .Select(row => row.nameLabel.Text.TrimEnd('.') + " " + row.valueLabel.Text));
        }

        /// <summary>The lobby's slots as the player sees them.</summary>
        public string DescribeLobby()
        {
            // West slots come before east ones, each numbered PlayerSlot + 1, so slot 0 shows as
            // 1; "(you)" appears when the slot's selected sprite is visible.
            return string.Join("; ", RoomLobby.WestSlots.Concat(RoomLobby.EastSlots)
                .Select(s => s.PlayerTeam + " " + (s.PlayerSlot + 1) + ": " + s.labelPlayerName.Text + (s.selectedCharBlood.IsVisible ? " (you)" : "")));
        }

        /// <summary>The lobby's champion cards and its start button as the player sees them.</summary>
        public string DescribeLobbyCards()
        {
            // Each champion card is cast to dfButton for its text; "[Start]" is added only while
            // the start button is visible.
            return string.Join(", ", RoomLobby.ChampionCards.Select(c => ((dfButton)c).Text)) + (RoomLobby.startButton.IsVisible ? " | [Start]" : "");
        }
    }
}
