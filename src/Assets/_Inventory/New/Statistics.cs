using System.Collections.Generic;

namespace Assets._Inventory.New
{
    public delegate void InventoryStatChangeHandler(Statistics stats);

    /// <summary>The items' counts by category, as an inventory holds them.</summary>
    public class Statistics : Dictionary<Assets._Shop.ShopCategory, int>
    {
    }
}
