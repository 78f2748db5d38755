using UnityEngine;

/// <summary>Whether a control has used this frame's input, so that one press moves one thing.</summary>
public class InputController : Singleton<InputController>
{
    private int _focusUsedFrame = -1;

    public static bool ControlFocusUsed
    {
        get { return instance != null && instance._focusUsedFrame == Time.frameCount; }
        set { instance._focusUsedFrame = value ? Time.frameCount : -1; }
    }
}
