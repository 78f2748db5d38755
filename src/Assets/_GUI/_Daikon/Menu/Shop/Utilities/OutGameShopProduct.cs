/*
 * Wraps an IOutGameShopProduct and exposes its store data by looking each value up live in the
 * InAppPurchaseManager singleton, keyed by the product's def ID. Nothing is cached: every read
 * goes through GameID to the current Product, so reading any property while Product is null
 * throws. ChangeProduct can swap the product later.
 */
using System;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Utilities {
    /// <summary>
    /// Stores info needed to display it with extra things
    /// </summary>
    [Serializable]
    public class OutGameShopProduct {
        public IOutGameShopProduct Product { get; private set; }

        public string Reagents {
            get { return PersistentSingleton<InAppPurchaseManager>.instance.GetReagents(GameID); }
        }

        public string Price {
            get { return PersistentSingleton<InAppPurchaseManager>.instance.GetPrice(GameID); }
        }

        public string ProductID {
            get { return PersistentSingleton<InAppPurchaseManager>.instance.GetStoreID(GameID); }
        }

        public string CashValue {
            get { return PersistentSingleton<InAppPurchaseManager>.instance.GetPriceValue(GameID); }
        }

        public string Currency {
            get { return PersistentSingleton<InAppPurchaseManager>.instance.GetCurrency(GameID); }
        }

        /// <summary>
        /// Key for every store lookup above; it comes from the wrapped product, so it follows any
        /// swap made by ChangeProduct.
        /// </summary>
        public string GameID {
            get { return Product.GetProductDefID(); }
        }

        public string Name {
            get { return Product.GetProductName(); }
        }

        public Vector2 Size {
            get { return Product.Size; }
        }

        public OutGameShopProduct(IOutGameShopProduct product) {
            Product = product;
        }

        /// <summary>
        /// Changes the product.
        /// </summary>
        public void ChangeProduct(IOutGameShopProduct product) {
            // Nothing else is refreshed here; the properties use the new product on their next
            // read.
            Product = product;
        }
    }
}
