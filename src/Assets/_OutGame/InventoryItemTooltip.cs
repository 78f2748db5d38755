using _GUI._Daikon.Core;

namespace Assets._OutGame
{
	/// <summary>The tooltip of an inventory item; the equipment page hides it when pages change or items move.</summary>
	public class InventoryItemTooltip : UIElement
	{
	}
}
