using _GUI._Daikon.Popup;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;

/// <summary>
/// Logs the account in on the game's server: without a player name, on a phone the social sign-in
/// is tried first (SocialManager falls back to the device login) and elsewhere the login screen is
/// shown; with a name, the server finds or creates the user and answers its profile, then the main
/// menu follows.
/// </summary>
public class ConnectingDBState : GameState
{
    public static ConnectingDBState instance;

    public ConnectingDBState() : base(GameStateType.ConnectingDB)
    {
        instance = this;
    }

    public override void Enter()
    {
        if (!PlayerAccount.IsLoggedIn)
        {
            SocialManager social = PersistentSingleton<SocialManager>.instance;
            if (social.CurrentPlatform != SocialPlatform.None)
            {
                social.Login();
                return;
            }
            GameStateManager.GoToState(GameStateType.Login);
            return;
        }
        LoginByDeviceUUID();
    }

    public void LoginByDeviceUUID()
    {
        if (UIPopup.instance != null)
        {
            UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
        }
        string name = PlayerAccount.PlayerName;
        string uuid = PlayerAccount.PlayerUUID;
        ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
        manager.Optimal(() => manager.UserService.LoginByDeviceId(uuid, name), OnUserRecieve, null);
    }

    /// <summary>Logs in as the user linked to the signed-in social account.</summary>
    public void LoginBySocialID()
    {
        SocialManager social = PersistentSingleton<SocialManager>.instance;
        string socialId = social.UserID;
        bool gameCenter = social.CurrentPlatform == SocialPlatform.GameCenter;
        PlayerAccount.PlayerSocialID = socialId;
        ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
        manager.Optimal(() => manager.UserService.LoginBySocialId(socialId, gameCenter), OnUserRecieve, null);
    }

    /// <summary>
    /// Neither the social account nor this device is known: the player names the new account on
    /// the login screen, and the social account is linked at the next sign-in.
    /// </summary>
    public void CreateUserWithSocialID()
    {
        if (UIPopup.instance != null)
        {
            UIPopup.instance.Hide();
        }
        GameStateManager.GoToState(GameStateType.Login);
    }

    private void OnUserRecieve(object result, AsyncTask task)
    {
        User user = result as User;
        if (user == null)
        {
            ConnectionFailed();
            return;
        }
        ServiceManager.User = user;
        PlayerAccount.PlayerName = user.Username;
        ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
        manager.Optimal(() => manager.UserService.GetUserProfile(user.UserId), OnUserProfileRecieve, null);
    }

    private void OnUserProfileRecieve(object result, AsyncTask task)
    {
        UserProfile profile = result as UserProfile;
        if (profile == null)
        {
            ConnectionFailed();
            return;
        }
        PersistentSingleton<ServiceManager>.instance.SetUserProfile(profile);
        if (UIPopup.instance != null)
        {
            UIPopup.instance.Hide();
        }
        Debug.Log("Logged in as " + profile.Username);
        GameStateManager.GoToState(GameStateType.MainMenu);
    }

    /// <summary>The server could not be reached or refused: back to the login screen.</summary>
    public void ConnectionFailed()
    {
        Debug.LogError("Couldn't log in to the game server");
        if (UIPopup.instance != null)
        {
            UIPopup.instance.Hide();
        }
        GameStateManager.GoToState(GameStateType.Login);
    }
}
