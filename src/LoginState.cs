using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;

/// <summary>The login screen: the player names the account, then the server is asked.</summary>
public class LoginState : GameState
{
    public LoginState() : base(GameStateType.Login)
    {
    }

    public override void Enter()
    {
        UIMenuManager.GoToMenu(UIMenuType.Login);
        if (UILogin.instance != null)
        {
            UILogin.instance.ShowPanelMobile();
        }
    }

    public void SetPlayerName(string name)
    {
        PlayerAccount.PlayerName = name;
        GameStateManager.GoToState(GameStateType.ConnectingDB);
    }
}
