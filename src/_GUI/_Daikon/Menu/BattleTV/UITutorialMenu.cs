/*
 * Declares a menu type that adds no members to UIMenu.
 */
namespace _GUI._Daikon.Menu.BattleTV
{
    using _GUI._Daikon.Core;

    public class UITutorialMenu : UIMenu
    {
    }
}
