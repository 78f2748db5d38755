using _GUI._Daikon.Core;
using MatchmakingClient;

namespace _GUI._Daikon.Menu.Play
{
    /// <summary>The play menu, from which the player searches a quick game or opens the room lobby.</summary>
    public class UIPlayMenu : UIMenu
    {
        public static UIPlayMenu instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        /// <summary>The quick-game button: searches a match, and the header shows the search.</summary>
        public void OnQuickGameClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            QuickGameClient.Instance.Search();
            UIHeader.instance.SwitchType(UIHeaderType.Matchmaking);
        }

        /// <summary>The custom-game button: the room lobby.</summary>
        public void OnCustomGameClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            UIMenuManager.GoToMenu(UIMenuType.RoomLobby);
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
