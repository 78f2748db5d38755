using UnityEngine;

namespace Assets._OutGame
{
	/// <summary>
	/// The equipment page's placement on the inventory: on the free cells under the dropped item of
	/// the page shown, or at the first free cells of the page whose ribbon the item is dropped on.
	/// A placed item takes its page and cells in the inventory (leaving the overflow).
	/// </summary>
	public partial class EquipmentMenu
	{
		/// <summary>With autoIntersects the item goes to the cell given as forcedPosition instead of the one under it.</summary>
		public bool CanPlaceItemInTheInventory(dfControl Control, Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool autoIntersects = false, Vector3 forcedPosition = new Vector3())
		{
			slotToPlace = null;
			positionToPlace = Vector3.zero;
			pageToPlace = currentPage;
			// The overflow page takes no items.
			if (currentPage >= inventory.PagesCount)
				return false;
			Vector2 cell = forcedPosition;
			if (!autoIntersects)
			{
				Rect grid = Grids.GetScreenRect();
				Rect rect = Control.GetScreenRect();
				cell = new Vector2(Mathf.FloorToInt((rect.x - grid.x) / baseWidth + 0.5f), Mathf.FloorToInt((rect.y - grid.y) / baseHeight + 0.5f));
			}
			RefreshGridsOnPage(currentPage);
			return PlaceOnPage(item, size, currentPage, cell, out positionToPlace);
		}

		public bool CanPlaceItemThroughRibbon(dfControl Control, Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace)
		{
			slotToPlace = null;
			positionToPlace = Vector3.zero;
			dfList<dfControl> ribbons = RibbonsContainer.Controls;
			for (pageToPlace = 0; pageToPlace < ribbons.Count; pageToPlace++)
			{
				if (!Control.GetScreenRect().Intersects(ribbons[pageToPlace].GetScreenRect()))
					continue;
				RefreshGridsOnPage(pageToPlace);
				for (int y = 0; y < InventorySlotsVertical; y++)
				{
					for (int x = 0; x < InventorySlotsHorizontal; x++)
					{
						if (PlaceOnPage(item, size, pageToPlace, new Vector2(x, y), out positionToPlace))
							return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>Takes the cells if they are free on the page's grid (rebuilt from the inventory, without the held item).</summary>
		bool PlaceOnPage(Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, int page, Vector2 cell, out Vector3 position)
		{
			position = new Vector3(cell.x * baseWidth, cell.y * baseHeight, 0);
			if (!CanFitItem(page, size, cell))
				return false;
			inventory.PlaceItem(item, page, (int)cell.x, (int)cell.y);
			return true;
		}
	}
}
