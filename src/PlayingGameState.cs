using Assets.game;

/// <summary>The match is on: its heroes are on the map.</summary>
public class PlayingGameState : GameState
{
    public PlayingGameState() : base(GameStateType.PlayingGame)
    {
    }

    public override void Enter()
    {
        Singleton<GameManager>.instance.StartGame();
    }

    /// <summary>Leaving the match ends its offline mode.</summary>
    public override void Exit()
    {
        NetworkManager.isOfflineMode = false;
    }
}
