using UnityEngine;

/// <summary>Loads the match scene for an offline match; the match then goes on to PlayingGame.</summary>
public class LoadingGameState : GameState
{
    public LoadingGameState() : base(GameStateType.LoadingGame)
    {
    }

    public override void Enter()
    {
        NetworkManager.isOfflineMode = true;
        Application.LoadLevel("Game");
    }
}
