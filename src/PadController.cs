using UnityEngine;

/// <summary>The game pad's buttons, read from the engine's joystick buttons (in this order).</summary>
public class PadController
{
    public enum ControllerButtons
    {
        BUTA,
        BUTB,
        BUTX,
        BUTY,
        LB,
        RB,
        BACK,
        START,
        LTRIGGER,
        RTRIGGER
    }

    /// <summary>Whether the button went down in this frame.</summary>
    public bool isPressed(ControllerButtons button)
    {
        return Input.GetKeyDown(KeyCode.JoystickButton0 + (int)button);
    }
}
