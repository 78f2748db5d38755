using UnityEngine;

/// <summary>The mouse action that selects a control.</summary>
public enum ControlAction
{
    Down,
    Click,
    Up
}

/// <summary>
/// A control the pad can select, with the controls that the pad's directions lead to from it.
/// </summary>
public class ControlNavigation : MonoBehaviour
{
    public ControlAction selectAction;

    public dfControl SelectOnLeft;

    public dfControl SelectOnRight;

    public dfControl SelectOnUp;

    public dfControl SelectOnDown;

    private dfControl _control;

    public dfControl Control
    {
        get
        {
            if (_control == null)
            {
                _control = GetComponent<dfControl>();
            }
            return _control;
        }
    }

    protected virtual void Select(dfControl control)
    {
        control.Focus();
    }
}
