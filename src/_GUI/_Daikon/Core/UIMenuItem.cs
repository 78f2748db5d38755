using System;

namespace _GUI._Daikon.Core
{
    public enum UIMenuType
    {
        None,
        Login,
        MainMenu,
        Credits,
        Tutorial,
        Profile,
        Character,
        Account,
        Rank,
        ShopMenu,
        Play,
        RoomLobby,
        Summary
    }

    public delegate void OnMenuChange(UIMenuType from, UIMenuType to);

    /// <summary>A screen of the menu layout and the type it is reached by.</summary>
    [Serializable]
    public class UIMenuItem
    {
        public UIMenuType Type;

        public UIMenu Menu;
    }
}
