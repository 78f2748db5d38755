using System;
using UnityEngine;

public enum InputType
{
    Touch,
    Pad
}

/// <summary>
/// The input the player uses: touch, or a game pad once one of its buttons is pressed. Menus
/// listen to the change to build their pad sections.
/// </summary>
public class InputManager : Singleton<InputManager>
{
    public static event Action<InputType> onInputTypeChanged;

    public PadController padController = new PadController();

    public readonly Joystick Joystick = new Joystick();

    private InputType _inputType;

    public static InputType InputType
    {
        get { return instance == null ? InputType.Touch : instance._inputType; }
        set
        {
            if (instance._inputType != value)
            {
                instance._inputType = value;
                if (onInputTypeChanged != null)
                {
                    onInputTypeChanged(value);
                }
            }
        }
    }

    /// <summary>The on-screen controls of the touch input.</summary>
    public static InputManager Controller
    {
        get { return instance; }
    }

    private void Update()
    {
        foreach (PadController.ControllerButtons button in Enum.GetValues(typeof(PadController.ControllerButtons)))
        {
            if (padController.isPressed(button))
            {
                InputType = InputType.Pad;
            }
        }
    }
}
