/*
 * Pairs a shop product with a TypeOfItem category; the constructor sets both, and the private
 * setters keep them unchanged afterwards.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;

public class UIShopSkinsRibbonItem {
    public IOutGameShopProduct Product { get; private set; }
    public TypeOfItem ItemType { get; private set; }

    public enum TypeOfItem {
        Weapon,
        Armor,
        ChampionStats,
        ChampionLore,
        BasicSkin,
    }

    public UIShopSkinsRibbonItem(IOutGameShopProduct product, TypeOfItem itemType) {
        Product = product;
        ItemType = itemType;
    }
}
