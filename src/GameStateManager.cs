/*
 * Runs the game's states one at a time, changed through the static GoToState. Each state type gets
 * one object, made on first request and kept, so a state keeps its data between visits. A change
 * exits the current state, makes the new one current, tells the listeners and then enters it. The
 * instance that owns the singleton exits the state and clears all of this when destroyed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Enters one game state at a time and tells the listeners of each change.
/// </summary>
public class GameStateManager : PersistentSingleton<GameStateManager>
{
    /// <summary>
    /// Static, so it outlives any one manager object.
    /// </summary>
    public static GameState Current;

    private static readonly Dictionary<GameStateType, GameState> _states = new Dictionary<GameStateType, GameState>();

    public event Action<GameStateType> onStateChanged;

    public GameStateType initialState = GameStateType.ConnectingDB;

    private void Start()
    {
        // Only when no state is running, so a later manager object does not restart the flow.
        if (Current == null)
        {
            GoToState(initialState);
        }
    }

    protected override void OnDestroy()
    {
        // Only the registered instance clears the shared state; a duplicate being destroyed leaves
        // it alone.
        if (instance == this)
        {
            if (Current != null)
            {
                Current.Exit();
            }
            Current = null;
            _states.Clear();
        }
        base.OnDestroy();
    }

    public static GameState GetState(GameStateType type)
    {
        GameState state;
        if (!_states.TryGetValue(type, out state))
        {
            switch (type)
            {
                case GameStateType.ConnectingDB: state = new ConnectingDBState(); break;
                case GameStateType.Login: state = new LoginState(); break;
                case GameStateType.MainMenu: state = new MainMenuState(); break;
                case GameStateType.LoadingGame: state = new LoadingGameState(); break;
                case GameStateType.PlayingGame: state = new PlayingGameState(); break;
                // Types without their own class get a plain GameState.
                default: state = new GameState(type); break;
            }
            _states[type] = state;
        }
        return state;
    }

    /// <summary>Going to the current state again does nothing unless forced.</summary>
    public static void GoToState(GameStateType type, bool force = false)
    {
        // Going from Login to Login does nothing unless force is true; forced, Login exits and
        // enters again.
        if (Current != null && Current.Type == type && !force)
        {
            return;
        }
        if (Current != null)
        {
            Current.Exit();
        }
        Current = GetState(type);
        // Listeners hear of the change after the old state exits and before the new one enters;
        // instance must exist.
        if (instance.onStateChanged != null)
        {
            instance.onStateChanged(type);
        }
        Current.Enter();
    }
}
