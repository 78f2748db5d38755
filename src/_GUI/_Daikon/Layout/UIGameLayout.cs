using System.Collections.Generic;

namespace _GUI._Daikon.Layout
{
    /// <summary>The in-match HUD, reached through its static instance.</summary>
    public class UIGameLayout : UILayout
    {
        public static UIGameLayout instance;

        public List<dfFont> HUDFonts = new List<dfFont>();

        public ChannelingHUDItem ChannelingHUDItem;

        public HUD.HUDQuickMessage HUDQuickMessage;

        private void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            base.OnDestroy();
        }
    }
}
