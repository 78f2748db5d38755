/*
 * Makes a navigable control report its selections: onSelect fires when the control is selected
 * through navigation and when the mouse event named by selectAction occurs on it. The mouse path
 * raises only the event, not the base selection.
 */
using UnityEngine;

public class UISectionControl : ControlNavigation {

    public delegate void OnSelect( dfControl sectionControl );
    public event OnSelect onSelect;

    #region MonoBehaviour

    void Awake() {
        // Exactly one mouse event is hooked, matching selectAction, and OnDestroy unhooks it
        // through the same switch, which relies on selectAction being unchanged in between.
        switch(selectAction) {
            case ControlAction.Down:
                Control.MouseDown += OnMouseSelect;
                break;
            case ControlAction.Click:
                Control.Click += OnMouseSelect;
                break;
            case ControlAction.Up:
                Control.MouseUp += OnMouseSelect;
                break;                
        }
    }

    void OnDestroy() {
        switch(selectAction) {
            case ControlAction.Down:
                Control.MouseDown -= OnMouseSelect;
                break;
            case ControlAction.Click:
                Control.Click -= OnMouseSelect;
                break;
            case ControlAction.Up:
                Control.MouseUp -= OnMouseSelect;
                break;                
        }
    }

    #endregion

    /// <summary>
    /// Selects this object's own Control; UISection users and the navigation classes call it to
    /// move focus here.
    /// </summary>
    public void Select() {
        Select(Control);
    }

    protected override void Select( dfControl control ) {
        base.Select(control);
        if(onSelect != null) {
            onSelect(control);
        }
    }

    protected void OnMouseSelect( dfControl control, dfMouseEventArgs args ) {
        if(onSelect != null) {
            onSelect(control);
        }
    }
}
