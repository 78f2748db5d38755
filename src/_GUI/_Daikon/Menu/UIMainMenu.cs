/*
 * Drives the main menu screen. It publishes itself through a static instance on Awake and hides
 * itself at Start. Show loads the header, sends the game to the database-connecting state if no
 * user data is loaded, asks the network manager to reconnect, resets navigation and may raise a
 * social login popup.
 */
namespace _GUI._Daikon.Menu
{
#region REFERENCES

using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.RoomLobby;
using DaikonForge.ChannelNetwork.Client;
using UnityEngine;

#endregion REFERENCES

public class UIMainMenu : UIMenu
{
    #region PROPERTIES AND FIELDS

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
    /// </summary>
    public static UIMainMenu instance;

    public UIHeader Header;
    public UIMenuNavigation Navigation;

    /// <summary>
    /// Whether the item list will be refreshed when shown
    /// </summary>
    public bool RefreshItemsOnShow;

    #endregion PROPERTIES AND FIELDS

    #region MONOBEHAVIOUR METHODS

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void Start()
    {
        base.Start();

        Hide();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    #endregion MONOBEHAVIOUR METHODS

    #region PUBLIC METHODS

    public override void Show()
    {
        base.Show();

        // Only when both the user and the out-game profile are null does the state switch, and the
        // rest of Show still runs after it.
        if (ServiceManager.User == null && ServiceManager.OutGameUserProfile == null)
        {
            GameStateManager.GoToState(GameStateType.ConnectingDB);
        }

        Header.Init();
        Header.SwitchType(UIHeaderType.Player);

        Singleton<NetworkManager>.instance.TryReconnect();

        // Navigation history is kept when coming back from the room lobby to the play menu;
        // otherwise it is cleared.
        if (!UIRoomLobbyNavigation.BackToPlayMenu)
        {
            Navigation.Clear();
        }

        // The popup needs all five checks at once: a loaded profile at account level 2, no social
        // login, social use off and the level-up popup flag set.
        if (ServiceManager.OutGameUserProfile != null &&
            ServiceManager.OutGameUserProfile.AccountLevel == 2 &&
            !PersistentSingleton<SocialManager>.instance.IsLoggedIn && !PlayerAccount.UseSocial && PlayerAccount.ShowPopupLevelUp)
        {
            PersistentSingleton<SocialManager>.instance.ShowOnLevelUpLoginPopup();
        }
    }

    #endregion PUBLIC METHODS
}
}
