using _GUI._Daikon.Core;

namespace Assets._OutGame
{
	/// <summary>The crafting panel that the craft ribbon opens in place of the hero view.</summary>
	public class CraftingMenu : UIElement
	{
	}
}
