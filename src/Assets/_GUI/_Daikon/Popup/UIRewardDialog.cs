using _GUI._Daikon.Core;

namespace Assets._GUI._Daikon.Popup
{
    /// <summary>
    /// The end-of-match reward window, as far as sharing calls it: before a screenshot of the
    /// rewards, its items are revealed at once.
    /// </summary>
    public class UIRewardDialog : UIElement
    {
        public static UIRewardDialog instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void RevealItems()
        {
        }
    }
}
