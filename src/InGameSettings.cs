using UnityEngine;

/// <summary>The settings of the match its scene holds: its game mode.</summary>
public class InGameSettings : MonoBehaviour
{
    public static InGameSettings currentInstance;

    public GameMode gameMode;

    private void Awake()
    {
        currentInstance = this;
    }

    private void OnDestroy()
    {
        if (currentInstance == this)
        {
            currentInstance = null;
        }
    }
}
