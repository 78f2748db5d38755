/*
 * Declares what the shop needs of a product: its size, definition id, name, description,
 * proficiency tier and price as text.
 */
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Interfaces
{
    /// <summary>A product of the out-of-game shop.</summary>
    public interface IOutGameShopProduct
    {
        Vector2 Size { get; }

        string GetProductDefID();

        string GetProductName();

        string GetProductDescription();

        EquipmentItemProficiencyTier GetProficiencyTier();

        string GetCashPrice();
    }
}
