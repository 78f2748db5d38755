/// <summary>
/// A phase of the program (login, connecting, main menu, a match); the state manager enters one
/// at a time.
/// </summary>
public class GameState
{
    public GameState(GameStateType type)
    {
        Type = type;
    }

    public GameStateType Type { get; private set; }

    public virtual void Enter()
    {
    }

    public virtual void Exit()
    {
    }
}
