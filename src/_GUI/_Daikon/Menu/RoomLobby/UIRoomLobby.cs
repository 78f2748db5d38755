using System.Collections.Generic;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// The room lobby, as far as its pad navigation reads it: the champion cards in their scroll
    /// list, and the ready and start buttons.
    /// </summary>
    public class UIRoomLobby : UIMenu
    {
        public List<dfControl> ChampionCards = new List<dfControl>();

        public dfScrollPanel ChampionCardsScrollList;

        public dfButton readyButton;

        public dfButton startButton;
    }
}
