using System;
using UnityEngine;

/// <summary>The account kept on this device: the player's name and the device's id.</summary>
public static class PlayerAccount
{
    private const string PlayerNameKey = "PlayerName";

    private const string PlayerUUIDKey = "PlayerUUID";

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

    /// <summary>Logs the account in again, which answers a fresh profile.</summary>
    public static void ReconnectAccount()
    {
        GameStateManager.GoToState(GameStateType.ConnectingDB);
    }
}
