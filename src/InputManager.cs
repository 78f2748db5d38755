using UnityEngine;

public enum InputType
{
    Touch,
    Pad
}

/// <summary>The input the player uses: touch, or a game pad.</summary>
public class InputManager : Singleton<InputManager>
{
    public static InputType InputType { get; set; }
}
