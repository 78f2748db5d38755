using _GUI._Daikon.Layout;

/// <summary>Holds the scene's menu layout and the match's HUD.</summary>
public class GUIManager : PersistentSingleton<GUIManager>
{
    public UIMenuLayout MenuLayout;

    public UIGameLayout GameLayout { get { return UIGameLayout.instance; } }

    /// <summary>The icon of an entity by the name of its lobby data.</summary>
    public static UnityEngine.Texture2D GetEntityIcon(string lobbyDataPackage)
    {
        return Singleton<TextureManager>.instance.GetTexture(lobbyDataPackage);
    }
}
