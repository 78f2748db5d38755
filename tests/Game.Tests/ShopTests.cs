/*
 * Checks the shop's building blocks: a skin ribbon's click handling, the shop opened from a
 * character in the profile, and how an inventory page product reads its name, price and reagents.
 * Store.Products is a static table keyed by product id. The tests fill or clear it before reading
 * prices, and a missing entry yields an empty price string. The last test round-trips a hero
 * proficiency through Newtonsoft JSON with the JsonFx contract settings.
 */
using System.Collections.Generic;
using Assets._GUI._Daikon.Menu.Shop;
using Assets._GUI._Daikon.Menu.Shop.Utilities;
using Billing;
using Example;
using Galmetec.ServerEngine.Client.Model;
using Newtonsoft.Json;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        [Fact]
        public void ClickingARibbonSelectsItsItemOnce()
        {
            EngineLoop.Reset();
            // Builds a ribbon by hand on a fresh object: a panel to receive clicks and two child
            // sprites. The control's Click is wired to the ribbon's handler the way a scene would
            // wire it.
            var go = new GameObject("Ribbon");
            go.AddComponent<dfPanel>();
            UIShopSkinRibbon ribbon = go.AddComponent<UIShopSkinRibbon>();
            ribbon.Ribbon = BootScene.Child(go, "Tier").AddComponent<dfSprite>();
            ribbon.ActiveRibbon = BootScene.Child(go, "Active").AddComponent<dfSprite>();
            ribbon.Control.Click += ribbon.Click;
            var item = new UIShopSkinsRibbonItem(new InventoryPage(), UIShopSkinsRibbonItem.TypeOfItem.Armor);
            var selected = new List<UIShopSkinsRibbonItem>();
            // The callback records the clicked item and selects the ribbon, so repeated clicks can
            // be checked against the selected state.
            ribbon.Init("ribbon_tier2", item, clicked => { selected.Add(clicked); ribbon.Select(); }, 3);

            Assert.Equal("ribbon_tier2", ribbon.Ribbon.SpriteName);
            // The second click does nothing while the ribbon is selected, so only one item is
            // recorded. After Deselect, a direct Click records again.
            ribbon.Control.DoClick();
            ribbon.Control.DoClick();
            Assert.Equal(new[] { item }, selected);
            Assert.True(ribbon.ActiveRibbon.IsVisible);
            ribbon.Deselect();
            ribbon.Click();
            Assert.Equal(2, selected.Count);
        }

        [Fact]
        public void TheShopOpenedFromTheProfileShowsARibbonPerProductAndTheSelectedOnesPrices()
        {
            BootScene scene = EquipmentTests.LogIn();
            Store.Products["inventory.page"] = new StoreProduct { Price = "$1.99" };
            scene.Shop.Products.Add(new InventoryPage());
            scene.ProfileButton.DoClick();
            // Presses the second character in the profile, then the popup's second button, to open
            // the shop for that character.
            scene.ProfileMenu.ProfileCharacterListItems[1].characterButton.DoMouseDown();
            scene.Popup.Buttons[1].DoClick();
            // DescribeShop lists the hero, its ribbons with the selected one marked, then the
            // product name, reagents and store price.
            Assert.Equal("Swordsman | ribbons 1 (selected), 2 | Inventory Expander!, 150 reagents, store price $1.99", scene.DescribeShop());

            // Clicking the second ribbon moves the selection to it; the product part of the
            // description stays the same.
            scene.Shop.RibbonsContainer.Controls[1].DoClick();
            Assert.Equal("Swordsman | ribbons 1, 2 (selected) | Inventory Expander!, 150 reagents, store price $1.99", scene.DescribeShop());
        }

        [Fact]
        public void AProductShowsItsNameItsStorePriceAndItsReagents()
        {
            EngineLoop.Reset();
            BootScene.Build();
            Store.Products.Clear();
            var product = new OutGameShopProduct(new InventoryPage());
            // With the store table cleared the price is empty. The product reads the table each
            // time, so filling it afterwards changes Price on the same object.
            Assert.Equal("", product.Price);

            Store.Products["inventory.page"] = new StoreProduct { Price = "$1.99", PriceValue = 1.99m, Currency = "USD" };
            Assert.Equal("Inventory Expander!", product.Name);
            Assert.Equal("$1.99 1.99 USD 150", product.Price + " " + product.CashValue + " " + product.Currency + " " + product.Reagents);
            Assert.Equal("inventory.page", product.ProductID);
        }

        [Fact]
        public void TheInventoryPageIsSoldAsTheNextPageProduct()
        {
            EngineLoop.Reset();
            BootScene.Build();
            Store.Products["inventory.page"] = new StoreProduct { Price = "$1.99" };
            var page = new InventoryPage();
            Assert.Equal("$1.99", page.GetCashPrice());
            Assert.Equal(EquipmentItemProficiencyTier.Tier0, page.GetProficiencyTier());

            // Once the purchase manager names another next-page product id, the page reports that
            // id and finds no store entry for it, so its cash price is empty.
            InAppPurchaseManager.instance.nextPageProductId = "InventoryPage3";
            Assert.Equal("InventoryPage3", page.GetProductDefID());
            Assert.Equal("", page.GetCashPrice());
        }

        [Fact]
        public void AProficiencyKeepsItsTypeAndTiersThroughJson()
        {
            // The tier indexes are deliberately out of order, so the round trip is shown to keep
            // their order and not sort them.
            var proficiency = new HeroProficiency { ProficiencyType = ProficiencyType.Item, TierIndexes = new List<int> { 2, 1, 0 } };
            string json = JsonConvert.SerializeObject(proficiency, JsonFxContractResolver.Settings);
            HeroProficiency read = JsonConvert.DeserializeObject<HeroProficiency>(json, JsonFxContractResolver.Settings);

            Assert.Equal(ProficiencyType.Item, read.ProficiencyType);
            Assert.Equal(new[] { 2, 1, 0 }, read.TierIndexes);
        }
    }
}
