using System.Collections.Generic;
using System.Linq;
using Assets._GUI._Daikon.Menu.Shop;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._GUI._Daikon.Menu.Shop.Utilities;
using Assets._OutGame;
using _GUI._Daikon.Core;
using UnityEngine;

namespace _GUI._Daikon.Menu
{
    /// <summary>
    /// The shop, opened on a hero: on opening it selects the first hero of the game unless told
    /// not to, as when the hero grid sends the player here for a hero they lack. It lays out a
    /// ribbon per product it sells, numbered from 1, and shows the selected one's name, reagents
    /// and store price.
    /// </summary>
    public class UIShopMenu : UIMenu
    {
        public static bool DontSelectHeroOnStart;

        public dfLabel HeroLabel;

        public dfControl RibbonsContainer;

        /// <summary>The ribbon (a UIShopSkinRibbon) each product's ribbon is made from.</summary>
        public GameObject RibbonPrefab;

        public dfLabel ProductNameLabel;
        public dfLabel ProductReagentsLabel;
        public dfLabel ProductPriceLabel;

        /// <summary>The products for sale; this version sells the inventory page.</summary>
        public readonly List<IOutGameShopProduct> Products = new List<IOutGameShopProduct> { new InventoryPage() };

        private readonly List<UIShopSkinRibbon> _ribbons = new List<UIShopSkinRibbon>();

        public Hero SelectedHero { get; private set; }

        public void ForceOpenHero(Hero hero)
        {
            SelectedHero = hero;
            UIMenuManager.GoToMenu(UIMenuType.ShopMenu);
        }

        public override void Show()
        {
            base.Show();
            if (!DontSelectHeroOnStart)
            {
                SelectedHero = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(hero => hero.IsAvailable);
            }
            DontSelectHeroOnStart = false;
            HeroLabel.Text = SelectedHero.GetEntityName();

            RibbonsContainer.Clear();
            _ribbons.Clear();
            for (int i = 0; i < Products.Count; i++)
            {
                UIShopSkinRibbon ribbon = RibbonsContainer.AddPrefab(RibbonPrefab).GetComponent<UIShopSkinRibbon>();
                ribbon.Init(string.Empty, new UIShopSkinsRibbonItem(Products[i], UIShopSkinsRibbonItem.TypeOfItem.Armor), OnRibbonClicked, i + 1);
                ribbon.Control.Click += ribbon.Click;
                _ribbons.Add(ribbon);
            }
            OnRibbonClicked(_ribbons[0].RibbonItem);
        }

        /// <summary>Selects the clicked ribbon, deselects the others and shows its product.</summary>
        private void OnRibbonClicked(UIShopSkinsRibbonItem item)
        {
            foreach (UIShopSkinRibbon ribbon in _ribbons)
            {
                if (ribbon.RibbonItem == item)
                {
                    ribbon.Select();
                }
                else
                {
                    ribbon.Deselect();
                }
            }
            var product = new OutGameShopProduct(item.Product);
            ProductNameLabel.Text = product.Name;
            ProductReagentsLabel.Text = product.Reagents;
            ProductPriceLabel.Text = product.Price;
        }
    }
}
