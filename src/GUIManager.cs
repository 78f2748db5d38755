using _GUI._Daikon.Layout;

/// <summary>Holds the scene's menu layout.</summary>
public class GUIManager : PersistentSingleton<GUIManager>
{
    public UIMenuLayout MenuLayout;
}
