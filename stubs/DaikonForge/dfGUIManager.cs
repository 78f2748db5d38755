// Stand-in for the Daikon Forge GUI library (DFGUI): dfGUIManager, reduced to the input focus.
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
    private static dfControl _activeControl;

    // The focused control; null once it is destroyed.
    public static dfControl ActiveControl
    {
        get { return _activeControl == null ? null : _activeControl; }
    }

    public static void SetFocus(dfControl control)
    {
        _activeControl = control;
    }
}
