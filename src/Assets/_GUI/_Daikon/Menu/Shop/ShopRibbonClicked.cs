/*
 * Handler type for a click on a skins ribbon item, given that item.
 */
namespace Assets._GUI._Daikon.Menu.Shop
{
    public delegate void ShopRibbonClicked(UIShopSkinsRibbonItem item);
}
