using _GUI._Daikon.Core;

namespace _GUI._Daikon.HUD
{
    /// <summary>A widget of the in-match interface.</summary>
    public class HUDElement : UIElement
    {
    }
}
