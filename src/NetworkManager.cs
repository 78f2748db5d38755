/// <summary>The game's network session: whether the game runs without its servers.</summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public static bool isOfflineMode;
}
