using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    /// <summary>The tutorial's tip beside a menu; going back closes it.</summary>
    public class UITutorialPopup : UIElement
    {
        public static UITutorialPopup instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void HideOnBack()
        {
            Hide();
        }
    }
}
