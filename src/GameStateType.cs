/// <summary>
/// The game's states; None is the default, 0.
/// </summary>
public enum GameStateType
{
    None,
    ConnectingDB,
    Login,
    MainMenu,
    LoadingGame,
    PlayingGame
}
