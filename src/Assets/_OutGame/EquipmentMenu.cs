/*
 * Drives the character equipment screen: an inventory of fixed 8×7 grid pages plus one extra
 * overflow page, the hero's equipment slots, and salvaging. Each page has a boolean occupancy grid
 * in gridList, and InventoryDragableItem controls in dragableItems that are created lazily the
 * first time a page is shown. OnItemsRefresh rebuilds page panels and ribbons from the server
 * inventory, and InitWithHeroInitValues adds controls for the hero's equipped items. A drag starts
 * with PickUpItem or SetCurrentItem, which frees the item's cells, and ends with CanPlaceItem,
 * PutOffItem or PutDraggableItemOnPage, each of which rebuilds occupancy through
 * RefreshGridsOnPage. Salvage is one request at a time, tracked in _currentlySalvagedItem until
 * OnSalvageItemRecieve clears it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._OutGame 
{
	public partial class EquipmentMenu : _GUI._Daikon.Menu.Profile.UICharacterMenuPage 
	{

		/// <summary>
		/// Set in Awake and reset to null in OnDestroy, so it points to the live menu only while
		/// one exists.
		/// </summary>
		public static EquipmentMenu instance;
		/// <summary>
		/// Rows per page grid. Together with InventorySlotsHorizontal it sets the size of every
		/// gridList page and the cell size taken in Start.
		/// </summary>
		public static uint InventorySlotsVertical = 7;
		public static uint InventorySlotsHorizontal = 8;
		
		[HideInInspector]
		public bool CanDrag = true;

		/// <summary>
		/// Matched by ItemType when equipping. The entry whose ItemType is None is passed to
		/// SetPosition when a swapped-out item goes back to the inventory.
		/// </summary>
		public List<EquipmentSlot> Slots;

		public dfControl Grids;
		public GameObject InventoryItemPrefab;
		public GameObject InventoryRibbonPrefab;

		public InventoryItemTooltip InventoryItemTooltip;

		public dfControl HeroViewPanel;

		public dfControl RibbonsContainer;

		public CraftingMenu CraftingMenu;

		public _GUI._Daikon.Menu.Profile.UICharacterMenu CharacterMenu;

		public dfPanel defaultSlot;

		public dfControl SalvageRibbon;
		public dfControl OverflowRibbon;
		public static int OverflowPageIndex = 8;

		public ParticleSystem SalvageEffect;

		public dfControl InventoryEmptySlotHighlight;

		/// <summary>
		/// One dfPanel per inventory page, followed by the overflow panel at index PagesCount.
		/// Indices match gridList.
		/// </summary>
		private List<dfControl> GridsControls;
		private int currentPage;
		
		/// <summary>
		/// These two fields are never read or written in this file.
		/// </summary>
		string loadedSkinArmor = string.Empty;
		string loadedSkinWeapon = string.Empty;

		Galmetec.ServerEngine.Client.Model.Item currentDraggingItem;

		/// <summary>
		/// Pixel size of one grid cell, worked out in Start. For example, a 400×350 Grids area
		/// gives 400/8 = 50 and 350/7 = 50.
		/// </summary>
		uint baseWidth;
		uint baseHeight;

		/// <summary>
		/// Set by every equip, unequip or move. SaveItemsPosition sends positions to the server
		/// only while it is true.
		/// </summary>
		bool inventoryChanged = false;

		/// <summary>
		/// Occupancy per page, indexed [page][row y][column x]; true means an item covers the cell.
		/// Holds PagesCount + 1 pages, the last being overflow. It is rebuilt from item data by
		/// RefreshGridsOnPage.
		/// </summary>
		List<List<List<bool>>> gridList;
		/// <summary>
		/// Per page, whether GenerateItemsOnPage has already created the item controls.
		/// </summary>
		List<bool>             loadedPages;
		/// <summary>
		/// Per page, the hero's LockedEquipmentProficiencyTier when compatibility was last worked
		/// out; -1 until the page is first loaded.
		/// </summary>
		List<int>              refreshedLockedProficiencyTier;

		Galmetec.ServerEngine.Client.Model.Inventory inventory;
		Hero hero;

		/// <summary>
		/// Holds controls for both equipped items (parented to slots) and inventory items.
		/// OnItemsRefresh drops only the non-equipped ones, because their page panels are
		/// destroyed.
		/// </summary>
		List<InventoryDragableItem> dragableItems;
		
		InventoryCommonDrag dragParentControl;

		bool isInventoryInited = false;

		private bool _itemEquipmentBlocked;

		public bool IsCurrentlySalvaging
		{
			// True while a salvage request sent by SalvageItem has not yet had its
			// OnSalvageItemRecieve callback.
			get { return _currentlySalvagedItem != null; }
		}

		public int CurrentPage
		{
			get { return currentPage; }
		}

		public Hero CurrentHero
		{
			get
			{
				return hero;
			}
		}

		public bool InventoryChanged
		{
			get
			{
				return inventoryChanged;
			}
			set
			{
				inventoryChanged = value;
			}
		}

		public bool IsDraggingItem
		{
			get { return currentDraggingItem != null; }
		}

		public bool IsNotDraggingItem
		{
			// True when no item is held. Opposite of IsDraggingItem.
			get { return currentDraggingItem == null; }
		}

		public Galmetec.ServerEngine.Client.Model.Item CurrentDraggingItem
		{
			get { return currentDraggingItem; }
			set { currentDraggingItem = value; }
		}

		public List<dfControl> GridList
		{
			get { return GridsControls; }
		}

		void Awake() 
		{
			instance = this;
		}

		void Start() 
		{
			// Truncating to uint drops fractional pixels, so cells are whole pixels wide.
			baseWidth  = (uint)(Grids.Size.x / InventorySlotsHorizontal);
			baseHeight = (uint)(Grids.Size.y / InventorySlotsVertical);
			dragableItems = new List<InventoryDragableItem>();
			
			// The one shared drag layer. Every dragable item gets it in Init, and Show makes it
			// visible.
			dragParentControl = FindObjectOfType<InventoryCommonDrag>();

			GridsControls = new List<dfControl>();

			// Static event subscription, paired with the unsubscribe in OnDestroy. Server
			// inventory pushes then rebuild the pages.
			Galmetec.ServerEngine.Client.Model.Inventory.OnUserItemsRecieve += OnItemsRefresh;

			// The empty-slot highlight is used for gamepad navigation only, so it starts hidden
			// for other input types.
			if (InputManager.InputType != InputType.Pad)
			{
				InventoryEmptySlotHighlight.Hide();
			}
			else
			{
				InventoryEmptySlotHighlight.Show();
			}
		}

		/// <summary>
		/// Scans the page row by row, left to right, and returns the control covering the first
		/// occupied cell. Returns null for a bad page index or an empty page.
		/// </summary>
		public InventoryDragableItem GetFirstInventoryDragableItemFromPage(int pageNr)
		{
			if (pageNr < 0 || pageNr > gridList.Count - 1)
				return null;

			InventoryDragableItem item = null;
			for (int i = 0; i < gridList[pageNr].Count; i++)
			{
				for (int j = 0; j < gridList[pageNr][i].Count; j++)
				{
					if (gridList[pageNr][i][j])
					{
						// gridList is [row][column], so the position is built as (column j, row
						// i).
						item = GetDragableItemByPosition(pageNr, new Vector2(j, i));

						if (item != null)
							return item;
					}
				}
			}

			return null;
		}

		List<InventoryDragableItem> GetInventoryDragableItemsFromPage(int pageNr)
		{
			List<InventoryDragableItem> itemsOnPage = new List<InventoryDragableItem>();

			if (pageNr < 0 || pageNr > gridList.Count - 1)
				return itemsOnPage;

			// Inventory pages only hold unequipped items. Equipped controls carry a page number
			// but sit in slots.
			return dragableItems.Where(dragableItem => dragableItem.Item.PageNo == pageNr && !dragableItem.IsEquipped).ToList();
		}

		public InventoryDragableItem GetDragableItemByPosition(int pageNr, Vector2 pos)
		{
			// Asks each control whether it covers the cell. GetItemOnPosition does the same test
			// on item data instead.
			var items = GetInventoryDragableItemsFromPage(pageNr);
			foreach (var item in items)
			{
				if (item != null && item.IsItemOnPosition(pos) && !item.IsEquipped)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first occupied (column, row) at or after startPos, or (-1, -1). Every row,
		/// including later ones, is scanned from startPos.x rightward, so columns left of
		/// startPos.x are never examined.
		/// </summary>
		public Vector2 FirstRightItem(int pageNr, Vector2 startPos)
		{
			if (pageNr < 0 || pageNr > gridList.Count - 1)
				return new Vector2(-1, -1);
			
			for (int i = (int)startPos.y; i < gridList[pageNr].Count; i++)
			{
				for (int j = (int)startPos.x; j < gridList[pageNr][i].Count; j++)
				{
					if (gridList[pageNr][i][j])
					{
						return new Vector2(j, i);
					}
				}
			}
			return new Vector2(-1, -1);
		}

		/// <summary>
		/// CheckPositionOnPage returns the page's (width, height) when startPos is valid, so pos is
		/// used as the loop bound here.
		/// </summary>
		public InventoryDragableItem FirstBottomItem(int pageNr, Vector2 startPos, Vector2 itemSize)
		{
			var pos = CheckPositionOnPage(pageNr, startPos);

			if (pos.x <= -1 || pos.y <= -1)
				return null;

			InventoryDragableItem item = null;
			// First pass: only the columns under the item's own width, from startPos.y downward.
			// For example, startPos (3,2) and size (2,1) check columns 3–4 on rows 2–6.
			for (int i = (int) startPos.y; i < pos.y; i++)
			{
				for (int j = (int) startPos.x; j < startPos.x + itemSize.x && j < pos.x; j++)
				{
					if (gridList[pageNr][i][j])
					{
						item = GetDragableItemByPosition(pageNr, new Vector2(j, i));
						if (item != null)
							return item;
					}
				}
			}

			// Fallback: whole rows from column 0, still starting at startPos.y, when nothing lies
			// directly below.
			for (int i = (int) startPos.y; i < pos.y; i++)
			{
				for (int j = 0; j < pos.x; j++)
				{
					if (gridList[pageNr][i][j])
					{
						item = GetDragableItemByPosition(pageNr, new Vector2(j, i));
						if (item != null)
							return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the nearest occupied cell to the left as (column, row), or (-1, -1).
		/// </summary>
		public Vector2 FirstLeftItem(int pageNr, Vector2 startPos, Vector2 size)
		{
			var pos = CheckPositionOnPage(pageNr, startPos);

			if (pos.x <= -1 || pos.y <= -1)
				return new Vector2(-1, -1);

			// First pass goes up from the item's bottom row, capped at the last grid row, to its
			// top row, scanning leftward from startPos.x. For startPos (4,5), size (1,3) on a
			// 7-row page, rows 6 to 5 are checked.
			for (int i = Mathf.Min(((int)startPos.y + (int)size.y - 1), (int)pos.y - 1); i >= (int)startPos.y; i--)
			{
				for (int j = (int)startPos.x; j >= 0; j--)
				{
					if (gridList[pageNr][i][j])
					{
						return new Vector2(j, i);
					}
				}
			}

			// Fallback: rows from startPos.y up to the top, each scanned leftward from startPos.x.
			for (int i = (int)startPos.y; i >= 0; i--)
			{
				for (int j = (int)startPos.x; j >= 0; j--)
				{
					if (gridList[pageNr][i][j])
					{
						return new Vector2(j, i);
					}
				}
			}

			return new Vector2(-1, -1);
		}

		/// <summary>
		/// Returns the nearest occupied cell above as (column, row), or (-1, -1).
		/// </summary>
		public Vector2 FirstTopItem(int pageNr, Vector2 startPos, Vector2 size)
		{
			var pos = CheckPositionOnPage(pageNr, startPos);

			if (pos.x <= -1 || pos.y <= -1)
				return new Vector2(-1, -1);

			for (int i = (int)startPos.y; i >= 0; i--)
			{
				// Scans the item's own columns from right to left, capped at the last grid column,
				// on each row from startPos.y upward.
				for (int j = Mathf.Min(((int) startPos.x + (int)size.x - 1), (int)pos.x - 1); j >= (int)startPos.x; j--)
				{
					if (gridList[pageNr][i][j])
					{
						return new Vector2(j, i);
					}
				}
			}

			// Fallback: any cell at or left of startPos.x, from startPos.y upward.
			for (int i = (int) startPos.y; i >= 0; i--)
			{
				for (int j = (int) startPos.x; j >= 0; j--)
				{
					if (gridList[pageNr][i][j])
					{
						return new Vector2(j, i);
					}
				}
			}

			return new Vector2(-1, -1);
		}

		/// <summary>
		/// Debug dump of page 0 only: one line per row, 1 for occupied and 0 for free.
		/// </summary>
		public void PrintGrid()
		{
			string grid = string.Empty;
			Debug.Log("Size for grid: " + gridList[0].Count + " : " + gridList[0][0].Count);
			for (int i = 0; i < gridList[0].Count; i++)
			{
				for (int j = 0; j < gridList[0][i].Count; j++)
				{
					if (gridList[0][i][j])
					{
						grid += "1";
					}
					else
					{
						grid += "0";
					}
				}
				grid += "\n";
			}
			Debug.Log(grid);
		}

		/// <summary>
		/// Returns the page's (width, height) when pageNr and startPos are inside the grid,
		/// otherwise (-1, -1). Callers use the result as loop bounds.
		/// </summary>
		Vector2 CheckPositionOnPage(int pageNr, Vector2 startPos)
		{
			//INVALID PAGE NUMBER
			if (pageNr < 0 || pageNr > gridList.Count - 1)
				return new Vector2(-1, -1);

			var height = gridList[pageNr].Count;
			if (height < 1)
				return new Vector2(-1, -1);
			
			// Width comes from the last row. All rows are built with the same column count in
			// OnItemsRefresh.
			var width = gridList[pageNr][height - 1].Count;
			// START POSITION OUT OF THE GRID
			if (startPos.y > height - 1 || startPos.x > width - 1 || startPos.x < 0 || startPos.y < 0)
				return new Vector2(-1, -1);

			return new Vector2(width, height);
		}

		void OnUserProfileRecieve(Galmetec.ServerEngine.Client.Model.UserProfile userProfile)
		{
			InitInventory();
		}

		/// <summary>
		/// Runs only once, and only after the profile has an inventory. The flag is set before
		/// OnItemsRefresh runs, because OnItemsRefresh calls back into InitInventory; the flag
		/// makes that inner call do nothing.
		/// </summary>
		public void InitInventory()
		{
			if (!isInventoryInited)
			{
				inventory = ServiceManager.OutGameUserProfile.Inventory;
				if (inventory != null)
				{
					isInventoryInited = true;
					OnItemsRefresh(inventory.Items, inventory.OverflowItems);
				}
			}
		}

    public void OnDestroy()
    {
      // The tooltip is destroyed explicitly along with the menu.
      Destroy(InventoryItemTooltip.gameObject);
      if(Galmetec.ServerEngine.Client.Model.Inventory.OnUserItemsRecieve != null)
      {
        Galmetec.ServerEngine.Client.Model.Inventory.OnUserItemsRecieve -= OnItemsRefresh;
      }
      instance = null;
    }

		/// <summary>
		/// Opens on page 1 unless the hero was switched from the character menu. In that case the
		/// ribbon built in OnItemsRefresh already marks currentPage.
		/// </summary>
		public override void Show()
		{
			HeroViewPanel.Show();
			dragParentControl.Control.Show();
			CanDrag = true;
			
			base.Show();
			if (!CharacterMenu.isCharacterChangedFromCharacterMenu)
			{
				SetRibbon(1);
			}
		}

		public void ForceRefreshInventory()
		{
			if (ServiceManager.OutGameUserProfile != null)
			{
				// Same rebuild as a server push, fed from the profile's current lists.
				OnItemsRefresh(ServiceManager.OutGameUserProfile.Inventory.Items, ServiceManager.OutGameUserProfile.Inventory.OverflowItems);
			}
		}

		public void DisplayOverflowPage() 
		{
			// Page indices are 0-based, so PagesCount is the index of the overflow page.
			SetVisiblePage(ServiceManager.OutGameUserProfile.Inventory.PagesCount);
		}

		/// <summary>
		/// Stores the new lists and regenerates inventory pages. It then rebuilds every page panel
		/// and ribbon, and places overflow items at once. Other pages are filled later by
		/// GenerateItemsOnPage when their ribbon is selected.
		/// </summary>
		public void OnItemsRefresh(List<Galmetec.ServerEngine.Client.Model.Item> items, List<Galmetec.ServerEngine.Client.Model.Item> overflowItems)
		{
			// make sure we keep the updated overflow items
			InitInventory(); // will do nothing if inv is already refreshed.
			inventory.OverflowItems = overflowItems;
			inventory.Items = items;
			inventory.GeneratePages(items);
			// Before Start runs GridsControls is null, so only the data is updated and the UI is
			// built on a later call.
			if(GridsControls == null || RibbonsContainer == null || Grids == null) return;
			
			GridsControls.Clear();
			RibbonsContainer.Clear();
			Grids.Clear();
			// The grids took their items' controls with them; only the hero's remain.
			dragableItems.RemoveAll(d => !d.IsEquipped);

			if (inventory == null)
				inventory = ServiceManager.OutGameUserProfile.Inventory;

			if (gridList == null)
				gridList = new List<List<List<bool>>>();

			if (loadedPages == null)
				loadedPages = new List<bool>();

			if ( refreshedLockedProficiencyTier == null )
				refreshedLockedProficiencyTier = new List<int>();

			// Grows the grid list to PagesCount + 1, adding the overflow page. Each new page is an
			// all-false 7×8 grid with loadedPages false and tier -1. Existing pages are kept;
			// their cells are reset later by RefreshGridsOnPage.
			while (gridList.Count < inventory.PagesCount + 1)
			{
				// inventory grid
				gridList.Add(new List<List<bool>>());
				loadedPages.Add(false);
				refreshedLockedProficiencyTier.Add(-1);
				for (int k = 0; k < InventorySlotsVertical; k++) // rows, y, num of rows ,height
				{
					gridList.Last().Add(new List<bool>());
					for (int l = 0; l < InventorySlotsHorizontal; l++) //columns, x 
					{
						gridList.Last().Last().Add(false);
					}
				}
			}

			// The overflow grid is cleared here because InstantiateItemOnThePage below searches it
			// for free space.
			for (int x = 0; x < InventorySlotsHorizontal; x++) //columns, x 
			{
				for (int y = 0; y < InventorySlotsVertical; y++) // rows, y, num of rows ,height
				{
					// overflow grid
					gridList[inventory.PagesCount][y][x] = false;
				}
			}

			// inventory page grids and ribbons
			for (int j = 0; j < inventory.PagesCount; j++)
			{
				var dfGrid = Grids.AddControl<dfPanel>();
				GridsControls.Add(dfGrid);

				dfGrid.IsInteractive = false;
				dfGrid.IsVisible = false;
				dfGrid.RelativePosition = Vector2.zero;
				dfGrid.Size = Grids.Size;
				dfGrid.gameObject.name = "Grid" + (j + 1);

				// Ribbon labels are 1-based. OnInventoryPageRibbonClick parses the label back into
				// a page number.
				var ribbon = ((dfCheckbox) RibbonsContainer.AddPrefab(InventoryRibbonPrefab));
				//default Imtes will load  on first ribbon
				// if character menu is selected we need to refresh that not to 
				if (!CharacterMenu.isCharacterChangedFromCharacterMenu)
				{
					ribbon.IsChecked = (j == 0);
				}
				else
				{
					ribbon.IsChecked = (j == currentPage);
				}
				ribbon.GroupContainer = RibbonsContainer;
				var ribbonText = ribbon.GetComponentInChildren<dfLabel>();
				ribbonText.Text = (j + 1).ToString();
				ribbon.Click += OnInventoryPageRibbonClick;
			}

			// Page 0 starts visible. SetVisiblePage switches panels later.
			if (GridsControls.Count > 0)
				GridsControls[0].IsVisible = true;

			// overflow grid
			var dfOverflowGrid = Grids.AddControl<dfPanel>();
			GridsControls.Add(dfOverflowGrid);

			dfOverflowGrid.IsInteractive = false;
			dfOverflowGrid.IsVisible = false;
			dfOverflowGrid.RelativePosition = Vector2.zero;
			dfOverflowGrid.Size = Grids.Size;
			dfOverflowGrid.gameObject.name = "Overflow grid";

			//overflow items
			if (overflowItems.Count > 0)
			{
				OverflowRibbon.Show();
				foreach (var overflowItem in overflowItems)
				{
					// Overflow items are always put on the overflow page index, which lets
					// InstantiateItemOnThePage accept them.
					InstantiateItemOnThePage(ServiceManager.OutGameUserProfile.Inventory.PagesCount, overflowItem);
				}
			}
			else
			{
				OverflowRibbon.Hide();
			}
		}

		/// <summary>
		/// Lazily creates controls for a page the first time it is shown and marks their cells. On
		/// later calls it only recomputes compatibility, and only if the hero's locked proficiency
		/// tier changed since the last check.
		/// </summary>
		public void GenerateItemsOnPage(int pageNo)
		{
			if(loadedPages[pageNo])
			{
				// if page is already loaded, make sure  we have the correct UI state.
				// refresh if tier has changed
				if ( refreshedLockedProficiencyTier[pageNo] != (int)hero.LockedEquipmentProficiencyTier )
				{
					refreshedLockedProficiencyTier[pageNo] = (int)hero.LockedEquipmentProficiencyTier;
					RefreshItemsAvailability( pageNo );
				}
				return;
			}

			loadedPages[pageNo] = true;
			refreshedLockedProficiencyTier[pageNo] = (int)hero.LockedEquipmentProficiencyTier;
			var pageItems = inventory.Pages[pageNo].Items;
			foreach (var item in pageItems)
			{
				if (item == null)
				{
					Debug.LogWarning("Null Item in inventory");
					continue;
				}
				if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.None)
				{
					Debug.LogWarning("Item of type None in inventory");
					continue;
				}
				// Items that already have a control, such as equipped ones, are not created twice.
				if (dragableItems.FirstOrDefault(d => d.item.Id == item.Id) != null)
					continue;


				// While a salvage request is pending, the salvaged item is not recreated on the
				// page.
				if (_currentlySalvagedItem != null)
				{
					if (_currentlySalvagedItem.Item.Id == item.Id)
						continue;
				}


				// The footprint is written using the item's own PageNo, PosX and PosY.
				for (int k = 0; k < item.SizeX; k++)
				{
					for (int l = 0; l < item.SizeY; l++)
					{
						gridList[item.PageNo][item.PosY + l][item.PosX + k] = true;
					}
				}

				// Overflow items occupy cells but get their controls from
				// InstantiateItemOnThePage, not here.
				if (!item.IsInOverflow)
				{
					dfControl dfItem = GridsControls[pageNo].AddPrefab(InventoryItemPrefab);
					InventoryDragableItem dragable = dfItem.GetComponent<InventoryDragableItem>();
					dragable.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
					dragableItems.Add(dragable);
				}
			}
		}

		private void RefreshItemsAvailability(int pageNo)
		{
			foreach (InventoryDragableItem item in InventoryDragableItems)
			{
				// Equipped and overflow items are rechecked along with the page's items, because
				// they are visible whichever page is shown.
				if (item.isEquipped || item.item.PageNo == pageNo || item.item.IsInOverflow)
				{
					item.IsCompatible = IsItemCompatibleWithHero(CurrentHero, item.item);
				}
			}
		}

		void OnInventoryPageRibbonClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			// The label holds the 1-based page number; SetRibbon converts it to an index.
			int pageNumber = int.Parse(control.GetComponentInChildren<dfLabel>().Text);
			SetRibbon(pageNumber);
		}
		
		public void SetRibbon(int page)
		{
			InventoryItemTooltip.Hide();

			CraftingMenu.Hide();

			// Order matters: create controls first, then rebuild occupancy from data, then show
			// the panel. For example, ribbon "3" loads and displays index 2.
			GenerateItemsOnPage(page - 1);
			RefreshGridsOnPage(page - 1);
			SetVisiblePage(page - 1);
		}

		/// <summary>
		/// With no held item, picking one up clears its cells on the current page so its own
		/// footprint does not block it. If an item is already held, the held item is replaced and
		/// the page's occupancy is rebuilt from data instead.
		/// </summary>
		public void SetCurrentItem(Galmetec.ServerEngine.Client.Model.Item item)
		{
			CanDrag = (item == null);

			if (currentDraggingItem != null)
			{
				currentDraggingItem = item;
				RefreshGridsOnPage(currentPage);
			}
			else
			{
				currentDraggingItem = item;
				if (item != null)
				{
					for (int i = 0; i < item.SizeX; i++)
					{
						for (int j = 0; j < item.SizeY; j++)
						{
							gridList[currentPage][item.PosY + j][item.PosX + i] = false;
						}
					}	
				} 
			}
		}

		/// <summary>
		/// Tries drop targets in a fixed order: the hero's default drop area, a matching equipment
		/// slot, the inventory grid, then a page ribbon. It stops at the first that accepts. It
		/// always refuses when there is no hero or the inventory reports equipment as blocked. The
		/// out values are set first so every return path has them.
		/// </summary>
		public bool CanPlaceItem(dfControl Control, Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool force = false, bool autoIntersects = false, Vector3 forcedPosition = new Vector3())
		{
			slotToPlace = null;
			pageToPlace = 0;
			positionToPlace = Vector3.zero;
			if (CurrentHero == null || ServiceManager.OutGameUserProfile.Inventory.IsEquipmentBlocked)
				return false;
			if (!isEquipped && CanPlaceItemInDefaultSlot(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, force))
			{

				if (slotToPlace.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor ||
					slotToPlace.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon)
				{
					// The new item's skin replaces only its own type; the other type keeps the
					// last loaded skin.
					SetupSkin(
						item.ItemType ==
						Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor
							? item.SkinName
							: CharacterMenu.LastLoadedSkinArmor,
						item.ItemType ==
						Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon
							? item.SkinName
							: CharacterMenu.LastLoadedSkinWeapon);
				}

				CurrentHero.AddEquipmentItem(item);
				inventoryChanged = true;
				CharacterMenu.PlaceItem(item.ItemType);
				return true;
			}
			if (!isEquipped && CanPlaceItemToTheSlot(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace))
			{
				if (slotToPlace.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor ||
					slotToPlace.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon)
				{
					SetupSkin(
						item.ItemType ==
						Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor
							? item.SkinName
							: CharacterMenu.LastLoadedSkinArmor,
						item.ItemType ==
						Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon
							? item.SkinName
							: CharacterMenu.LastLoadedSkinWeapon);
				}

				CurrentHero.AddEquipmentItem(item);
				inventoryChanged = true;
				CharacterMenu.PlaceItem(item.ItemType);
				return true;
			}
			if (CanPlaceItemInTheInventory(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, autoIntersects, forcedPosition))
			{
				PutItemIntoInventory(isEquipped, item);
				return true;
			}

			// Dropping on a ribbon moves the item to that page. An equipped item is first
			// unequipped, and its type's skin is reset to empty.
			if (CanPlaceItemThroughRibbon(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace))     
			{
				//unequip item
				if (isEquipped)
				{
					SetupSkin(item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor ? string.Empty : CharacterMenu.LastLoadedSkinArmor
						, item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon ? string.Empty : CharacterMenu.LastLoadedSkinWeapon);
					CurrentHero.RemoveEquipmentItem(item, true);
				}
				inventoryChanged = true;
				HideOverflowPage();
				return true;

			}
			return false;
		}

		/// <summary>
		/// When the item came from the hero, its skin is cleared and it is removed from the
		/// equipment. Then the overflow ribbon is hidden if overflow became empty, and the current
		/// page's occupancy is rebuilt.
		/// </summary>
		public void PutItemIntoInventory(bool isEquipped, Galmetec.ServerEngine.Client.Model.Item item)
		{
            if (isEquipped)
            {
              SetupSkin(item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor ? string.Empty : CharacterMenu.LastLoadedSkinArmor, item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon ? string.Empty : CharacterMenu.LastLoadedSkinWeapon);
              CurrentHero.RemoveEquipmentItem(item, true);
            }
            inventoryChanged = true;
            HideOverflowPage();
            RefreshGridsOnPage(currentPage);
        }

        /// <summary>
        /// Logs the server reply, which is cast to string.
        /// </summary>
        private void OnBindItemRecieve(object obj)
        {
          if(obj != null)
          {
            Debug.Log("Bind item: " + (string)obj);
          }
        }

        private void OnUnbindItemRecieve(object obj)
        {
          if(obj != null)
          {
            Debug.Log("Unbinded item: " + (string)obj);
          }
        }

		/// <summary>
		/// The first argument is the armor skin and the second the weapon skin, both downloaded for
		/// the current hero's look.
		/// </summary>
		public void SetupSkin(string itemSkinName, string weaponName)
		{
			CharacterMenu.DownloadSkin(CurrentHero.HeroInitDataValues, itemSkinName, weaponName);
		}

		/// <summary>
		/// Accepts a drop on the hero's default area, or any drop when force is set, into the slot
		/// of the item's type. Hero-specific items must match the hero, and the item must pass
		/// IsItemCompatibleWithHero.
		/// </summary>
		public bool CanPlaceItemInDefaultSlot(dfControl Control, Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool force = false)
		{
			slotToPlace = null;
			pageToPlace = 0;
			positionToPlace = Vector3.zero;
			if (CurrentHero == null || (!item.HeroDefId.IsEmptyOrNull() && item.HeroDefId != CurrentHero.HeroDefId) || !IsItemCompatibleWithHero(CurrentHero, item))
				return false;
			EquipmentSlot equipmentSlot = Slots.FirstOrDefault(s => s.ItemType == item.ItemType);

			if (Control.GetScreenRect().Intersects(defaultSlot.GetScreenRect()) || force)
			{
				// When the slot is taken, an overflow item is refused. Otherwise the equipped item
				// is swapped out to the dropped item's old grid cell, in pixels, e.g. PosX 2 ×
				// baseWidth 50 = 100.
				if (equipmentSlot.IsEquipped)
				{
					if (item.IsInOverflow && equipmentSlot.IsEquipped)
						return false;
					InventoryDragableItem fromSlotItem = dragableItems.FirstOrDefault(i => i.IsEquipped && i.itemType == item.ItemType);
					if (fromSlotItem != null)
						fromSlotItem.SetPosition(Slots.FirstOrDefault(s => s.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.None), new Vector3(item.PosX * baseWidth, item.PosY * baseHeight, 0), item.Position, item.PageNo);//remove old item);
					else
						return false;
				}
				slotToPlace = equipmentSlot;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Like CanPlaceItemInDefaultSlot, but the drop must overlap a slot whose type name matches
		/// item.Type. The first such slot that accepts is used.
		/// </summary>
		public bool CanPlaceItemToTheSlot(dfControl Control, Galmetec.ServerEngine.Client.Model.Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace)
		{
			slotToPlace = null;
			pageToPlace = 0;
			positionToPlace = Vector3.zero;
			if (CurrentHero == null || (!item.HeroDefId.IsEmptyOrNull() && item.HeroDefId != CurrentHero.HeroDefId) || !IsItemCompatibleWithHero(CurrentHero, item))
				return false;
			List<EquipmentSlot> slots = Slots.FindAll(s => s.ItemType.ToString() == item.Type);
			for (int i = 0; i < slots.Count; i++)
			{
				var equipmentSlot = slots[i];
				if (Control.GetScreenRect().Intersects(equipmentSlot.Slot.GetScreenRect()))
				{
					// An overflow item skips an occupied slot and tries the next matching one,
					// instead of swapping.
					if (item.IsInOverflow && equipmentSlot.IsEquipped)
						continue;
					if (equipmentSlot.IsEquipped)
					{
						InventoryDragableItem fromSlotItem = dragableItems.FirstOrDefault(itt => itt.IsEquipped && itt.itemType == item.ItemType);
						if (fromSlotItem != null)
						{
							fromSlotItem.SetPosition(Slots.FirstOrDefault(s => s.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.None), new Vector3(item.PosX * baseWidth, item.PosY * baseHeight, 0), item.Position, item.PageNo);//remove old item);
						}
						else
							return false;
					}
					slotToPlace = equipmentSlot;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a control for an item on a page and marks its cells. A position of (0, 0) is
		/// treated as unplaced, so the first free area is searched row by row. Overflow items are
		/// refused on any real page.
		/// </summary>
		public void InstantiateItemOnThePage(int pageToPlace, Galmetec.ServerEngine.Client.Model.Item item)
		{
			if (pageToPlace < inventory.PagesCount && item.IsInOverflow)
				return;

			Vector2 size = item.Size;
			int width = (int)size.x;
			int height = (int)size.y;

			if (dragableItems.FirstOrDefault(d => d.item.Id == item.Id) != null)
				return;

			if (item.PosX == 0 && item.PosY == 0)
			{
				// Only start cells where the item fits inside the grid are tried. For a 2×3 item
				// on the 8×7 grid, columns 0–6 and rows 0–4.
				for (int j = 0; j < InventorySlotsVertical - height + 1; j++)
				{
					for (int k = 0; k < InventorySlotsHorizontal - width + 1; k++)
					{
						int x = k;
						int y = j;

						for (int l = 0; l < width; l++)
						{
							for (int m = 0; m < height; m++)
							{
								if (gridList[pageToPlace][j + m][k + l])
								{
									x = -1;
									y = -1;
									// Setting l to width and breaking ends both inner loops at the
									// first occupied cell.
									l = width;
									break;
								}
							}
						}

						// When no free area exists, the method ends without creating a control or
						// changing the item.
						if (x >= 0 && y >= 0)
						{
							item.PageNo = pageToPlace;
							item.PosX = x;
							item.PosY = y;

							dfControl dfItem = GridsControls[pageToPlace].AddPrefab(InventoryItemPrefab);
							InventoryDragableItem dragable = dfItem.GetComponent<InventoryDragableItem>();
							dragable.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
							dragableItems.Add(dragable);
							for (int i = 0; i < item.SizeX; i++)
							{
								for (int l = 0; l < item.SizeY; l++)
								{
									gridList[pageToPlace][item.PosY + l][item.PosX + i] = true;
								}
							}
							return;
						}
					}
				}
			}
			else
			{
				item.PageNo = pageToPlace;
				dfControl dfItem = GridsControls[pageToPlace].AddPrefab(InventoryItemPrefab);
				InventoryDragableItem dragable = dfItem.GetComponent<InventoryDragableItem>();
				dragable.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
				dragableItems.Add(dragable);
				for (int i = 0; i < item.SizeX; i++)
				{
					for (int l = 0; l < item.SizeY; l++)
					{
						gridList[pageToPlace][item.PosY + l][item.PosX + i] = true;
					}
				}
			}
		}

		/// <summary>
		/// Shows one page panel and checks its ribbon. Indices above PagesCount are ignored, while
		/// PagesCount itself shows the overflow page, which has no ribbon.
		/// </summary>
		public void SetVisiblePage(int pageToDisplay)
		{
			if (pageToDisplay > inventory.PagesCount)
			{
				if (pageToDisplay >= inventory.PagesCount)
				{
					if (pageToDisplay == 0)
					{
						Debug.LogError("Unable to show page 0");
					}
					return;
				}
			}

			// Ribbons exist only for real pages, so the overflow index skips the checkbox update.
			if (currentPage < inventory.PagesCount)
				(RibbonsContainer.Controls[currentPage] as dfCheckbox).IsChecked = false;

			if (pageToDisplay < inventory.PagesCount)
				(RibbonsContainer.Controls[pageToDisplay] as dfCheckbox).IsChecked = true;

			GridsControls[currentPage].IsVisible = false;
			GridsControls[pageToDisplay].IsVisible = true;
			GridsControls[currentPage].PerformLayout();
			GridsControls[pageToDisplay].PerformLayout();
			// currentPage is updated last, because the lines above use it to hide the previous
			// page.
			currentPage = pageToDisplay;
		}

		public void RefreshGrids()
		{
			if (inventory == null || inventory.Pages == null || inventory.Pages.Count == 0)
				return;

			// The bound is inclusive so the overflow grid at index Pages.Count is rebuilt too.
			for (int i = 0; i <= inventory.Pages.Count; i++)
			{
				RefreshGridsOnPage(i);
			}
		}

		/// <summary>
		/// Resets the page's occupancy to all false, then marks every item from data. Item type
		/// None and the held item are skipped, so the held item's cells stay free as drop targets.
		/// </summary>
		public void RefreshGridsOnPage(int page)
		{
			if (inventory == null || inventory.Pages == null || inventory.Pages.Count == 0)
				return;

			for (int i = 0; i < InventorySlotsVertical; i++) // rows, y
			{
				for (int j = 0; j < InventorySlotsHorizontal; j++) // columns, x
				{
					gridList[page][i][j] = false;
				}
			}

			List<Galmetec.ServerEngine.Client.Model.Item> items;

			// The index just past the real pages is the overflow grid.
			if (page == inventory.Pages.Count)
			{
				items = inventory.OverflowItems;
			}
			else
			{
				items = inventory.Pages[page].Items;
			}

			for (int i = 0; i < items.Count; i++)
			{
				Galmetec.ServerEngine.Client.Model.Item InventoryItem = items[i];
				if (InventoryItem.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.None)
					continue;
				if (InventoryItem == currentDraggingItem)
					continue;
				for (int y = 0; y < InventoryItem.Size.y; y++)
				{
					for (int x = 0; x < InventoryItem.Size.x; x++)
					{
						gridList[page][(int)InventoryItem.Position.y + y][(int)InventoryItem.Position.x + x] = true;
					}
				}
			}
		}

		/// <summary>
		/// Undoes InitWithHeroInitValues: shows slot marks again, destroys equipped controls,
		/// empties the control list and unsubscribes from the hero's equipment events.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			for (int i = 0; i < Slots.Count; i++)
			{
				if (Slots[i].Mark != null)
				{
					Slots[i].Mark.Show();
				}
			}

			for (int i = 0; i < dragableItems.Count; i++)
			{
				if (dragableItems[i].IsEquipped)
				{
					dragableItems[i].Remove();
				}
			}
			dragableItems.Clear();

			hero.OnEquipmentItemAddRecieve -= OnBindDone;
			hero.OnEquipmentItemRemoveRecieve -= OnUnBindDone;
		}

		void OnBindDone(Galmetec.ServerEngine.Client.Model.Item obj)
		{
			HideOverflowPage();
			RefreshGridsOnPage(currentPage);
		}

		void OnUnBindDone(Galmetec.ServerEngine.Client.Model.Item obj)
		{
			RefreshGridsOnPage(currentPage);
		}

		/// <summary>
		/// Binds the menu to a hero. It resets change tracking and page state, subscribes to
		/// equipment events (undone in Clear) and creates controls for equipped items in their
		/// slots. ForceRefreshInventory then rebuilds the grids. A null hero returns after the page
		/// lists are already cleared.
		/// </summary>
		public override void InitWithHeroInitValues(Hero hero)
		{
			InitInventory();
			base.InitWithHeroInitValues(hero);

			inventoryChanged = false;

			// Clearing both lists makes OnItemsRefresh recreate every page, and each page then
			// loads its items again on first view.
			loadedPages.Clear();
			gridList.Clear();

			if (inventory == null)
				inventory = ServiceManager.OutGameUserProfile.Inventory;
			if (hero == null)
				return;
			this.hero = hero;

			hero.OnEquipmentItemAddRecieve += OnBindDone;
			hero.OnEquipmentItemRemoveRecieve += OnUnBindDone;

			foreach (Galmetec.ServerEngine.Client.Model.Item equippedItem in hero.EquippedItems)
			{
				EquipmentSlot slot = Slots.FirstOrDefault(s => s.ItemType == equippedItem.ItemType);

				if (slot != null)
				{
					// Equipped controls are parented to the slot's parent, not to a page panel, so
					// page rebuilds do not destroy them.
					dfControl dfItem = slot.Slot.Parent.AddPrefab(InventoryItemPrefab);
					InventoryDragableItem dragable = dfItem.GetComponent<InventoryDragableItem>();
					dragable.Init(equippedItem, baseWidth, baseHeight, this, slot, dragParentControl);
					dragableItems.Add(dragable);
					if (slot.Mark != null)
					{
						slot.Mark.Hide();
					}
				}
			}

			ForceRefreshInventory();
		}

		public void RefreshEquippedItems()
		{
			foreach (var draggableItem in dragableItems.Where(i=> i.isEquipped))
			{
				draggableItem.IsCompatible = IsItemCompatibleWithHero(hero, draggableItem.item);
			}
		}

    public void SaveItemsPosition()
    {
      if (InventoryChanged && ServiceManager.OutGameUserProfile != null && ServiceManager.OutGameUserProfile.Inventory != null)
      {
        // Sends positions only when something moved since the last hero init.
        ServiceManager.OutGameUserProfile.Inventory.SaveItemsPosition(false);
      }
    }

		public override void Hide()
		{
			base.Hide();
			InventoryItemTooltip.Hide();
			CraftingMenu.Hide();

			for (int i = 0; i < dragableItems.Count; i++)
			{
				dragableItems[i].EquipmentMenuHide();
			}
		}

		public void OnCraftRibbonClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			HeroViewPanel.Hide();
			Control.Hide();
			CraftingMenu.Show();
			Control.Parent.GetComponent<_GUI._Daikon.Menu.Profile.UICharacterMenu>().ToggleHeroModel();
		}

		/// <summary>
		/// Only one salvage may be pending; a second attempt shows a popup. The drop must overlap
		/// the salvage ribbon unless force is set. Armor and weapons need an OK in a confirmation
		/// dialog first. Returns false on every path, and the actual request starts from
		/// RefreshSalvage on the dragable item.
		/// </summary>
		public bool TrySalvageItem(dfControl Control, InventoryDragableItem inventoryDraggableItem, Galmetec.ServerEngine.Client.Model.Item item, bool force = false)
		{
			if (_currentlySalvagedItem != null)
			{
				_GUI._Daikon.Popup.UITutorialPopup.instance.ShowPopupProportional(_Manager.LanguageManager.GetLocalizedString(_Manager.LocalizationKey.LAST_SALVAGE_NOT_RECIEVED), _GUI._Daikon.Popup.DialogSize.Medium, null, _GUI._Daikon.Popup.DialogType.OneOkButton, 0f, true);
				return false;
			}

			if (Control.GetScreenRect().Intersects(SalvageRibbon.GetScreenRect()) || force)
			{
				if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor || item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon)
				{
					_GUI._Daikon.Popup.UIDialog.instance.Show(_Manager.LanguageManager.GetLocalizedString(_Manager.LocalizationKey.POPUP_CANT_SALVAGE), _GUI._Daikon.Popup.UIDialog.DialogType.CANCEL_OK, new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] {
						() => { },
						() => { RefreshSalvagedItem(inventoryDraggableItem);} }, false);


					return false;
				}
				RefreshSalvagedItem(inventoryDraggableItem);
			}
			return false;
		}

		void RefreshSalvagedItem(InventoryDragableItem inventoryDraggableItem)
		{
			inventoryDraggableItem.RefreshSalvage();
		}

		void OnCloseSalvagePopup(bool dontshowagain)
		{
			if (dontshowagain)
			{
				_Others.Tools.GalmetecPrefs.SetInt(PrefsKeys.ArmorSalvagePopup, 1, _Others.Tools.ContainerType.Prefs);
				_Others.Tools.GalmetecPrefs.Save();
			}
		}

		 InventoryDragableItem _currentlySalvagedItem;
		 Hero _currentlySalvagedItemFromHero;
		/// <summary>
		/// Server reply to SalvageItem. A null result means failure: the item is shown and returned
		/// to where it started. On success obj is the reagent list. The item is unequipped or
		/// removed from the inventory, the reagents are added and the control is destroyed.
		/// </summary>
		public void OnSalvageItemRecieve(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
		{

			if (obj == null)
			{
				Debug.LogError("Couldn't salvage item");
				_GUI._Daikon.Popup.UITutorialPopup.instance.ShowPopupProportional(_Manager.LanguageManager.GetLocalizedString(_Manager.LocalizationKey.RECIEVED_BACK_LAST_ITEM), _GUI._Daikon.Popup.DialogSize.Medium, null, _GUI._Daikon.Popup.DialogType.OneOkButton, 0f, true);
				if (_currentlySalvagedItem == null)
					return;

				_currentlySalvagedItem.Show();
				_currentlySalvagedItem.SetToStartPosition();
				_currentlySalvagedItem = null;
				return;
			}
			// The hero still holding the item means it was salvaged from equipment, so the slot
			// mark, the skin and the slot sprites are reset.
			if (_currentlySalvagedItemFromHero.HasItem(_currentlySalvagedItem.Item))
			{
				if (_currentlySalvagedItem.isEquipped)
				{
					_currentlySalvagedItem.equippedSlot.Mark.Show();
					_currentlySalvagedItem.isEquipped = false;
					_currentlySalvagedItem.equippedSlot = null;
					_currentlySalvagedItemFromHero.RemoveEquipmentItem(_currentlySalvagedItem.Item, false);
					if (_currentlySalvagedItem.itemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor)
					{
						SetupSkin(string.Empty, CharacterMenu.LastLoadedSkinWeapon);
						CharacterMenu.ArmorSlot.SpriteName = CharacterMenu.ArmorSlotNameSteel;
					}
					else if (_currentlySalvagedItem.itemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon)
					{
						SetupSkin(CharacterMenu.LastLoadedSkinArmor, string.Empty);
						CharacterMenu.WeaponSlot.SpriteName = CharacterMenu.WeaponSlotNameSteel;
						CharacterMenu.CharacterNameSlot.SpriteName = CharacterMenu.WeaponSlotNameSteel;
					}
				}

				if (_currentlySalvagedItem.Item.IsInOverflow)
					ServiceManager.OutGameUserProfile.Inventory.OverflowItems.RemoveAll(it => it.Id == _currentlySalvagedItem.Item.Id);

				InventoryChanged = true;
			}
			else
			{
				// An item not held by the hero is removed from the inventory data directly.
				ServiceManager.OutGameUserProfile.Inventory.RemoveItem(_currentlySalvagedItem.Item);
			}

			if (ServiceManager.OutGameUserProfile != null)
			{
				ServiceManager.OutGameUserProfile.SumReagents((List<Galmetec.ServerEngine.Client.Model.Reagent>)obj);
				_GUI._Daikon.Menu.UIHeader.instance.CalculateExpStats();
				if (_currentlySalvagedItem != null)
				{
					Destroy(_currentlySalvagedItem.gameObject);
				}

				_currentlySalvagedItem = null;
				_currentlySalvagedItemFromHero = null;

				HideOverflowPage();
				RefreshGridsOnPage(currentPage);
				inventory.RefreshGrids();
			}
		}

		/// <summary>
		/// Once overflow is empty the overflow ribbon is hidden, and if the overflow page was
		/// showing, page 0 is shown instead.
		/// </summary>
		public void HideOverflowPage() 
		{
			if (inventory.IsOverflowEmpty)
			{
				if (currentPage == inventory.PagesCount)
					SetVisiblePage(0);
				OverflowRibbon.Hide();
			}
		}
		/// <summary>
		/// Checks three things in order. Items other than armor and weapons need a proficiency tier
		/// no higher than the hero's locked tier. A hero-specific item fits only its hero.
		/// Otherwise the hero's style decides which weights fit. For example, a Caster with a
		/// Medium item returns false. Weight None fits every listed style, and styles not listed
		/// accept everything.
		/// </summary>
		public static bool IsItemCompatibleWithHero(Hero hero, Galmetec.ServerEngine.Client.Model.Item item)
		{
			if (hero == null)
				return false;

			if (item.ItemType != Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor
				&& item.ItemType != Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon
				&& (int)hero.LockedEquipmentProficiencyTier < (int)item.ProficiencyTier)
				return false;

			if (!string.IsNullOrEmpty(item.HeroDefId))
			{
				if (item.HeroDefId == hero.HeroDefId)
					return true;
				return false;
			}
			switch (hero.HeroInitDataValues.style)
			{
				case HeroStyle.Caster:
					{
						if (item.ItemWeight == EquipmentItemWeight.LightNMedium
							|| item.ItemWeight == EquipmentItemWeight.Light
							|| item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				case HeroStyle.Ranger:
					{
						if (item.ItemWeight == EquipmentItemWeight.LightNMedium
							 || item.ItemWeight == EquipmentItemWeight.MediumNHard
							 || item.ItemWeight == EquipmentItemWeight.Medium
							 || item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				case HeroStyle.Warrior:
					{
						if (item.ItemWeight == EquipmentItemWeight.MediumNHard
							 || item.ItemWeight == EquipmentItemWeight.Hard
							 || item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				case HeroStyle.RangerNCaster:
					{
						if (item.ItemWeight == EquipmentItemWeight.LightNMedium
							|| item.ItemWeight == EquipmentItemWeight.Light
							|| item.ItemWeight == EquipmentItemWeight.Medium
							|| item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				case HeroStyle.WarriorNRanger:
					{
						if (item.ItemWeight == EquipmentItemWeight.MediumNHard
							|| item.ItemWeight == EquipmentItemWeight.Medium
							|| item.ItemWeight == EquipmentItemWeight.Hard
							 || item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				case HeroStyle.WarriorNCaster:
					{
						if (item.ItemWeight == EquipmentItemWeight.Light
						 || item.ItemWeight == EquipmentItemWeight.LightNMedium
						 || item.ItemWeight == EquipmentItemWeight.Hard
						 || item.ItemWeight == EquipmentItemWeight.MediumNHard
							|| item.ItemWeight == EquipmentItemWeight.None)
							return true;
						return false;
					}
				default:
					{
						return true;
					}
			}

		}

		public void PerformLayout()
		{
			ArmorSlotControl.PerformLayout();
			WeaponSlotControl.PerformLayout();
			foreach (var item in dragableItems)
			{
				item.Control.PerformLayout();
			}
		}

		public dfButton GlovesSelectionControl;
		public dfButton BeltSelectionControl;
		public dfButton BootsSelectionControl;
		public dfButton PotionSelectionControl;
		public dfButton BombSelectionControl;
        public dfButton ArmorSelectionControl;
        public dfButton WeaponSelectionControl;

		/// <summary>
		/// Records the item and the hero it came from before sending the request;
		/// OnSalvageItemRecieve reads both.
		/// </summary>
		public void SalvageItem(InventoryDragableItem inventoryDragableItem)
		{
			_currentlySalvagedItem = inventoryDragableItem;
			_currentlySalvagedItemFromHero = CurrentHero;

			PersistentSingleton<ServiceManager>.instance.SalvageItem(OnSalvageItemRecieve, inventoryDragableItem.Item.Id);
		}

		public dfControl ArmorSlotControl;
		public dfControl WeaponSlotControl;
		public dfButton ViewButtonSelectionControl;

		public List<InventoryDragableItem> InventoryDragableItems
		{
			get { return dragableItems; }
		}

		public InventoryDragableItem GetEquippedDragableItem(Galmetec.ServerEngine.Client.Model.EquipmentItemType type)
		{
			if (dragableItems != null)
				return dragableItems.FirstOrDefault(equipItem => equipItem.IsEquipped && equipItem.itemType == type);
			return null;
		}

		/// <summary>
		/// Returns (column, row, page) for the first cell on a real page where the item fits, or
		/// (-1, -1, -1). The overflow page, last in gridList, is never searched.
		/// </summary>
		public Vector3 GetPositionInInventoryForItem(Galmetec.ServerEngine.Client.Model.Item item)
		{
			Vector3 foundPosition = new Vector3(-1, -1, -1);
			for (int page = 0; page < gridList.Count - 1; page++)
			{
				for (int y = 0; y < gridList[page].Count; y++)
				{
					for (int x = 0; x < gridList[page][y].Count; x++)
					{
						if (!gridList[page][y][x] && CanFitItem(page, item.Size, new Vector2(x, y)))
							return new Vector3(x, y, page);
					}
				}
			}
			return foundPosition;
		}

		/// <summary>
		/// Checks bounds, then every cell of the rectangle. For size (2,3) at start (6,4) on 8×7:
		/// 2+6 ≤ 8 and 3+4 ≤ 7, so rows 4–6 and columns 6–7 are checked.
		/// </summary>
		private bool CanFitItem(int page, Vector2 size, Vector2 start)
		{
			if (page < 0 || page > gridList.Count - 1)
				return false;

			if (size.x + start.x > gridList[page][0].Count ||
				size.y + start.y > gridList[page].Count ||
				start.x < 0 ||
				start.y < 0)
				return false;

			for (int y = (int)start.y; y <= (size.y - 1) + start.y; y++)
			{
				for (int x = (int)start.x; x <= (size.x - 1) + start.x; x++)
				{
					if (gridList[page][y][x])
						return false;
				}
			}
			return true;
		}

		public InventoryDragableItem GetItemOnPosition(int pageNr, Vector2 position)
		{
			for (int i = 0; i < InventoryDragableItems.Count; i++)
			{
				if (InventoryDragableItems[i] != null && InventoryDragableItems[i].Item.PageNo == pageNr && !InventoryDragableItems[i].IsEquipped && IsItemOnPosition(position, InventoryDragableItems[i].Item))
				{
					return InventoryDragableItems[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Half-open test: PosX 2 with SizeX 2 covers columns 2 and 3 but not 4.
		/// </summary>
		bool IsItemOnPosition(Vector2 position, Galmetec.ServerEngine.Client.Model.Item item)
		{
			return position.x >= item.PosX && position.x < (item.PosX + item.SizeX) && position.y >= item.PosY && position.y < (item.PosY + item.SizeY);
		}

		public void DisplayEmptyInventorySlotHighlight(Vector2 slotPosition)
		{
			InventoryEmptySlotHighlight.Show();
			try
			{
				// Converts a grid cell to a Position. The row term is negated because each row
				// moves the highlight downward in Position's coordinates. For example, cell (3,2)
				// with a 50×50 highlight and Grids at (10,-20) gives x = 3×52+10 = 166 and y =
				// -2×48-20 = -116.
				InventoryEmptySlotHighlight.Position = new Vector2(((slotPosition.x * (InventoryEmptySlotHighlight.Size.x + 2)) + Grids.Position.x), (slotPosition.y * -1 * (InventoryEmptySlotHighlight.Size.y - 2) + Grids.Position.y));
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
			}
		}

		public void HideInventorySlotHighlight()
		{
			InventoryEmptySlotHighlight.Hide();
		}

		InventoryDragableItem _pickedUpDraggableItem;
		public dfPanel DraggingMask;

		/// <summary>
		/// Moves the item to the top of its siblings, then reparents it one level up so it is no
		/// longer inside the page panel. SetCurrentItem then frees its cells.
		/// </summary>
		public void PickUpItem(InventoryDragableItem item)
		{
			item.Control.zindex = item.Control.Parent.Controls.Count - 1;
			_pickedUpDraggableItem = item;
			InventoryItemTooltip.Hide();
			dfControl oldParent = item.Control.Parent;
			var newParent = oldParent.Parent;
			oldParent.RemoveControl(item.Control, false);
			newParent.AddControl(item.Control);

			SetCurrentItem(item.Item);
		}

		public void MoveItem(InventoryDragableItem item, Vector3 position)
		{
			if (_pickedUpDraggableItem == null)
				return;
			// Uses the picked-up item, not the item argument, and the same cell spacing as the
			// highlight, without the Grids offset.
			_pickedUpDraggableItem.Control.Position = new Vector2(position.x * (InventoryEmptySlotHighlight.Size.x + 2), position.y * -1 * (InventoryEmptySlotHighlight.Size.y - 2));
		}

		public bool PutOffItem(InventoryDragableItem draggableItem, Vector3 newPosition, int newPage)
		{
			EquipmentSlot slot;
			Vector3 foundPosition;
			// newPage is overwritten by the placement check, so the control is reparented to the
			// page the check chose, not the one passed in.
			if (CanPlaceItemInTheInventory(draggableItem.Control, draggableItem.Item, draggableItem.Item.Size, draggableItem.IsEquipped, out slot, out foundPosition, out newPage, true, newPosition))
			{
				//assign parent and add control
				dfControl oldParent = draggableItem.Control.Parent;
				oldParent.RemoveControl(draggableItem.Control, false);
				GridsControls[newPage].AddControl(draggableItem.Control);
				draggableItem.Control.zindex = draggableItem.Control.Parent.Controls.Count - 1;
				// Passing false leaves the hero's equipment untouched here.
				PutItemIntoInventory(false, draggableItem.Item);

				currentDraggingItem = null;

				RefreshGridsOnPage(currentPage);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Unlike PutOffItem, it places the item with no fit check, then releases the drag and
		/// rebuilds the current page.
		/// </summary>
		public void PutDraggableItemOnPage(InventoryDragableItem holdItem, int Page, Vector2 position)
		{
			MoveItem(holdItem, position);
			holdItem.Control.Parent.RemoveControl(holdItem.Control, false);

			GridsControls[Page].AddControl(holdItem.Control);

			currentDraggingItem = null;
			RefreshGridsOnPage(currentPage);
		}
		
		public dfControl GetPageControl(int pageNo)
		{
			// Covers the overflow panel too, at index PagesCount; out-of-range indices give null.
			if (pageNo < 0 || pageNo > GridsControls.Count - 1)
				return null;
			return GridsControls[pageNo];
		}
	}
}
