using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// The room lobby's back navigation: back returns to the main menu's play menu, and the main
    /// menu keeps its history while BackToPlayMenu is set.
    /// </summary>
    public class UIRoomLobbyNavigation : UIMenuNavigation
    {
        public static bool BackToPlayMenu;

        public override void GoBack()
        {
            BackToPlayMenu = true;
            UIMenuManager.GoToMenu(UIMenuType.MainMenu);
            BackToPlayMenu = false;
        }
    }
}
