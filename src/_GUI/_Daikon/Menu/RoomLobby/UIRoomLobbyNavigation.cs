namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>The room lobby's way back: set while the lobby returns to the play menu, so the main menu keeps its history.</summary>
    public static class UIRoomLobbyNavigation
    {
        public static bool BackToPlayMenu;
    }
}
