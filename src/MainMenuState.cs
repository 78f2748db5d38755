using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._GUI._Daikon.Menu.DailyReward;

/// <summary>The out-of-game menus, entered once the user's profile is known.</summary>
public class MainMenuState : GameState
{
    public static MainMenuState instance;

    public MainMenuState() : base(GameStateType.MainMenu)
    {
        instance = this;
    }

    public override void Enter()
    {
        UIMenuManager.GoToMenu(UIMenuType.MainMenu);
        if (DailyRewardMenu.instance != null && ServiceManager.OutGameUserProfile != null)
        {
            DailyRewardMenu.instance.Check();
        }
    }
}
