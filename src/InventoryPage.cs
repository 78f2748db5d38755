using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

/// <summary>
/// Store product that adds one inventory page; its ids come from InAppPurchaseManager rather than
/// from stored data.
/// </summary>
public class InventoryPage : IOutGameShopProduct {
    /// <summary>
    /// Never set in this class, so it stays at its default zero vector.
    /// </summary>
    public Vector2 Size { get; private set; }

    /// <summary>
    /// Gets the product def ID.
    /// </summary>
    /// <returns>The defID of the product</returns>
    public string GetProductDefID() {
        // Read on each call, so the id follows whatever the manager currently holds as the next
        // page.
        return PersistentSingleton<InAppPurchaseManager>.instance.nextPageProductId;
    }

    /// <summary>
    /// Gets the name of the product.
    /// </summary>
    /// <returns>The name of the product</returns>
    public string GetProductName() {
        return LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_EXPANDER);
    }

    /// <summary>
    /// Gets the product description.
    /// </summary>
    /// <returns>The description of the product</returns>
    public string GetProductDescription() {
        // Returns the key text itself, not a localized string, unlike GetProductName.
        return "INVENTORY_EXPANDER_DESCRIPTION";
    }

    /// <summary>
    /// Gets the proficiency tier.
    /// </summary>
    /// <returns>The EquipmentItemProficiencyTier the hero needs for this item</returns>
    public EquipmentItemProficiencyTier GetProficiencyTier() {
        // Logs an error and falls back to Tier0 so callers still get a value.
        Debug.LogError("Inventory page does not have ProficiencyTier!");
        return EquipmentItemProficiencyTier.Tier0;
    }

    /// <summary>
    /// Gets the product cash price.
    /// </summary>
    /// <returns>The string representation of the cash price of the product</returns>
    public string GetCashPrice() {
        // Uses the same id as GetProductDefID, so the shown price matches the page being sold.
        return PersistentSingleton<InAppPurchaseManager>.instance.GetPrice(PersistentSingleton<InAppPurchaseManager>.instance.nextPageProductId);
    }

    /// <summary>
    /// Gets the product game price.
    /// </summary>
    /// <returns>The string representation of the game price of the product</returns>
    private string GetGamePrice() {
        return PersistentSingleton<InAppPurchaseManager>.instance.GetReagents(PersistentSingleton<InAppPurchaseManager>.instance.InventoryPageHardcodedID);
    }
}
