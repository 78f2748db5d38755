using _GUI._Daikon.Core;
using MatchmakingClient;

namespace _GUI._Daikon.Menu.Play
{
    /// <summary>The play menu, from which the player searches a quick game.</summary>
    public class UIPlayMenu : UIMenu
    {
        public static UIPlayMenu instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        /// <summary>
        /// Leaves matchmaking: the header shows the player's panel again; cancelSearch also takes
        /// the player out of the queue.
        /// </summary>
        public void ExitMatchmaking(bool cancelSearch)
        {
            if (cancelSearch)
            {
                QuickGameClient.Instance.Cancel();
            }
            UIHeader.instance.SwitchType(UIHeaderType.Player);
        }
    }
}
