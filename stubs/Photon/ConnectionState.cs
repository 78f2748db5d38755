// Stand-in for Photon's demo-hub script Exit_Games.DemoHbpNoLobby: its connection state, which the
// game's files only name in a using alias.
namespace Exit_Games.DemoHbpNoLobby
{
    public enum ConnectionState
    {
        Disconnected,
        Connected
    }
}
