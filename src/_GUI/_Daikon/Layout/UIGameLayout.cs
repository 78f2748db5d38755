using System.Collections.Generic;

namespace _GUI._Daikon.Layout
{
    /// <summary>The in-game HUD, reached through its static instance.</summary>
    public class UIGameLayout : UILayout
    {
        public static UIGameLayout instance;

        public List<dfFont> HUDFonts = new List<dfFont>();

        protected virtual void Awake()
        {
            instance = this;
        }
    }
}
