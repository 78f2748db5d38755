/*
 * Awake runs the base UIElement setup, then makes the latest tutorial dialog the static instance.
 */
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    /// <summary>The tutorial's message window.</summary>
    public class UITutorialDialog : UIElement
    {
        public static UITutorialDialog instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }
    }
}
