// Stand-in for the device's store billing service (the app store's in-app products): it lists the
// products that the host puts in Products, with their prices as the store shows them. Nothing is
// bought or owned through it.
using System.Collections.Generic;

namespace Billing
{
    public class StoreProduct
    {
        public string Id;
        public string Price;
        public decimal PriceValue;
        public string Currency;
    }

    public static class Store
    {
        public static readonly Dictionary<string, StoreProduct> Products = new Dictionary<string, StoreProduct>();

        public static StoreProduct GetProduct(string id)
        {
            StoreProduct product;
            return id != null && Products.TryGetValue(id, out product) ? product : null;
        }
    }
}
