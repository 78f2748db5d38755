/*
 * The tiers an item can have, None first, then Tier1 to Tier3.
 */
namespace Assets._Inventory.New
{
    public enum ItemTier
    {
        None,
        Tier1,
        Tier2,
        Tier3
    }
}
