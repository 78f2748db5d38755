using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    /// <summary>The dialog shown while the friends list connects; back waits for it.</summary>
    public class UIFriendsConnectingDialog : UIElement
    {
        public static UIFriendsConnectingDialog instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }
    }
}
