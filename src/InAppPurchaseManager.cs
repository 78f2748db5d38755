/*
 * Gives the shop products' store ids, reagent amounts and store prices by their game id. The
 * product list is read once in Awake from the JSON file Resources/Data/ShopProducts, as objects
 * with GameId, StoreId and Reagents. Prices, price values and currencies come from the device
 * store through the product's store id.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Billing;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's products for sale: their store ids and reagent prices from Resources/Data/ShopProducts,
/// their cash prices as the device's store lists them ("" while the store lists none).
/// </summary>
public class InAppPurchaseManager : PersistentSingleton<InAppPurchaseManager>
{
    public class Product
    {
        public string GameId;
        public string StoreId;
        public string Reagents;
    }

    public string InventoryPageHardcodedID = "InventoryPage";

    public string nextPageProductId = "InventoryPage";

    private List<Product> _products = new List<Product>();

    protected override void Awake()
    {
        base.Awake();
        TextAsset file = Resources.Load<TextAsset>("Data/ShopProducts");
        // When the file is missing, the list stays empty and every lookup misses.
        if (file != null)
        {
            _products = JsonConvert.DeserializeObject<List<Product>>(file.text);
        }
    }

    public string GetStoreID(string gameId)
    {
        Product product = Find(gameId);
        // An unknown game id gives a null store id.
        return product == null ? null : product.StoreId;
    }

    public string GetReagents(string gameId)
    {
        Product product = Find(gameId);
        // An unknown game id gives "".
        return product == null ? "" : product.Reagents;
    }

    public string GetPrice(string gameId)
    {
        StoreProduct listed = Store.GetProduct(GetStoreID(gameId));
        return listed == null ? "" : listed.Price;
    }

    public string GetPriceValue(string gameId)
    {
        StoreProduct listed = Store.GetProduct(GetStoreID(gameId));
        // Invariant culture always writes a point, so 4.99 is "4.99" on every device.
        return listed == null ? "" : listed.PriceValue.ToString(CultureInfo.InvariantCulture);
    }

    public string GetCurrency(string gameId)
    {
        StoreProduct listed = Store.GetProduct(GetStoreID(gameId));
        return listed == null ? "" : listed.Currency;
    }

    private Product Find(string gameId)
    {
        // Exact, case-sensitive match; with duplicate ids the first in the file wins.
        return _products.FirstOrDefault(product => product.GameId == gameId);
    }
}
