/*
 * Awake makes the latest layout the static instance. GetUIMenuItem returns the first item of that
 * type, or null if none matches.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Layout
{
    /// <summary>The out-of-game screens, each reached by its menu type.</summary>
    public class UIMenuLayout : UILayout
    {
        public static UIMenuLayout instance;

        public List<UIMenuItem> menuItems = new List<UIMenuItem>();

        public List<dfFont> MenuFonts = new List<dfFont>();

        protected virtual void Awake()
        {
            instance = this;
        }

        public UIMenuItem GetUIMenuItem(UIMenuType type)
        {
            return menuItems.Find(item => item.Type == type);
        }
    }
}
