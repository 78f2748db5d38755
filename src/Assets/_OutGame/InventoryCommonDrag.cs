using _GUI._Daikon.Core;

namespace Assets._OutGame
{
	/// <summary>The layer that held items are dragged over; the equipment page shows it.</summary>
	public class InventoryCommonDrag : UIElement
	{
	}
}
