/*
 * Declares a menu type that adds no members to UIMenu.
 */
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
	public class UICredits : UIMenu
	{
	}
}
