// Until the main menu's own files (UIMainMenu.cs, UIMenuNavigation.cs, issue 4) come into the
// build: the part of them that the rank menu calls, so that it compiles. Drop this file then.
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
    public class UIMainMenu : UIMenu
    {
        public static UIMainMenu instance;

        public UIMenuNavigation Navigation;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }
    }

    public class UIMenuNavigation : UIElement
    {
        public virtual void GoBack()
        {
        }
    }
}
