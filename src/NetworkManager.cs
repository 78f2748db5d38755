/// <summary>The game's network session: whether the game runs without its servers.</summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public static bool isOfflineMode;

    /// <summary>The game master runs the match for all players: offline, this program.</summary>
    public static bool IsGameMaster => isOfflineMode;
}
