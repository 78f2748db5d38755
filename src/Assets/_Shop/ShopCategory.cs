namespace Assets._Shop
{
    /// <summary>The shop's categories of items.</summary>
    public enum ShopCategory
    {
        Weapon,
        Garment,
        Talisman
    }
}
