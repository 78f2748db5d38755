using System;
using UnityEngine;

/// <summary>
/// The account kept on this device: the player's name, the device's id, the social account linked
/// to it and whether the player uses it.
/// </summary>
public static class PlayerAccount
{
    private const string PlayerNameKey = "PlayerName";

    private const string PlayerUUIDKey = "PlayerUUID";

    private const string PlayerSocialIDKey = "PlayerSocialID";

    private const string UseSocialKey = "UseSocial";

    private const string ShowPopupLevelUpKey = "ShowPopupLevelUp";

    public static string PlayerName
    {
        get { return PlayerPrefs.GetString(PlayerNameKey, null); }
        set { PlayerPrefs.SetString(PlayerNameKey, value); }
    }

    public static string PlayerUUID
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerUUIDKey))
            {
                PlayerPrefs.SetString(PlayerUUIDKey, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(PlayerUUIDKey);
        }
    }

    public static bool IsLoggedIn
    {
        get { return !PlayerName.IsEmptyOrNull(); }
    }

    public static string PlayerSocialID
    {
        get { return PlayerPrefs.GetString(PlayerSocialIDKey, null); }
        set { PlayerPrefs.SetString(PlayerSocialIDKey, value); }
    }

    public static bool UseSocial
    {
        get { return PlayerPrefs.GetInt(UseSocialKey, 0) == 1; }
        set { PlayerPrefs.SetInt(UseSocialKey, value ? 1 : 0); }
    }

    /// <summary>Whether the social login is still to be offered when the account reaches level 2.</summary>
    public static bool ShowPopupLevelUp
    {
        get { return PlayerPrefs.GetInt(ShowPopupLevelUpKey, 1) == 1; }
        set { PlayerPrefs.SetInt(ShowPopupLevelUpKey, value ? 1 : 0); }
    }

    /// <summary>Forgets the account logged in on this device (the device's id stays).</summary>
    public static void Logout()
    {
        PlayerPrefs.DeleteKey(PlayerNameKey);
        PlayerPrefs.DeleteKey(PlayerSocialIDKey);
        ServiceManager.User = null;
        ServiceManager.OutGameUserProfile = null;
    }

    /// <summary>The signed-in social account belongs to another user: this device logs in as that user.</summary>
    public static void RecoverAccount()
    {
        Logout();
        ConnectingDBState.instance.LoginBySocialID();
    }

    /// <summary>Starts this device over: a new device id, no account, then the connection again.</summary>
    public static void ResetAccount()
    {
        Logout();
        PlayerPrefs.DeleteKey(PlayerUUIDKey);
        PlayerPrefs.DeleteKey(UseSocialKey);
        GameStateManager.GoToState(GameStateType.ConnectingDB, true);
    }

    /// <summary>Logs the account in again, which answers a fresh profile.</summary>
    public static void ReconnectAccount()
    {
        GameStateManager.GoToState(GameStateType.ConnectingDB);
    }
}
