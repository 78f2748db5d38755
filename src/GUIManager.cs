using _GUI._Daikon.Layout;

/// <summary>Holds the scene's menu layout and the match's HUD.</summary>
public class GUIManager : PersistentSingleton<GUIManager>
{
    public UIMenuLayout MenuLayout;

    public UIGameLayout GameLayout => UIGameLayout.instance;
}
