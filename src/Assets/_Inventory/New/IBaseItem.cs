using Assets._Common;
using Assets._Shop;
using UnityEngine;

namespace Assets._Inventory.New
{
    /// <summary>An item a hero holds in a match.</summary>
    public interface IBaseItem
    {
        Id Id { get; }

        ShopCategory Category { get; }

        ItemTier ItemTier { get; }

        Texture2D Icon { get; }
    }
}
