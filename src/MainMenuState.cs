using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._GUI._Daikon.Menu.DailyReward;
using Assets._Manager;

/// <summary>
/// The out-of-game menus, entered once the user's profile is known; back from a match that ended,
/// the summary comes first and leaving it brings in the main menu.
/// </summary>
public class MainMenuState : GameState
{
    public static MainMenuState instance;

    public MainMenuState() : base(GameStateType.MainMenu)
    {
        instance = this;
    }

    public override void Enter()
    {
        if (PlayerManager.CachedLocalPlayerTeam.Count > 0)
        {
            UIMenuManager.GoToMenu(UIMenuType.Summary);
            return;
        }
        CheckGameVersionAndShowMessages();
    }

    public void CheckGameVersionAndShowMessages()
    {
        UIMenuManager.GoToMenu(UIMenuType.MainMenu);
        if (DailyRewardMenu.instance != null && ServiceManager.OutGameUserProfile != null)
        {
            DailyRewardMenu.instance.Check();
        }
    }
}
