/// <summary>The game's network session: whether the game runs without its servers.</summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public static bool isOfflineMode;

    /// <summary>The game master runs the match for all players: offline, this program.</summary>
    public static bool IsGameMaster => isOfflineMode;

    /// <summary>
    /// Rejoins the match that a lost connection left (the main menu asks each time it shows). The
    /// matches here are played offline, so there is none to rejoin.
    /// </summary>
    public void TryReconnect()
    {
    }
}
