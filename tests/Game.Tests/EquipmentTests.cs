/*
 * Tests the hero equipment page: building pages and the overflow page from the server's inventory,
 * equipping by dragging onto a slot, moving items between grid cells, saving positions when the
 * page is left, salvaging with and without a confirm, and the tier colours and element icons of
 * items. LogIn resets the engine and game server, registers Aria, lets the optional callback edit
 * the server's profile JSON, then logs in through the scene; Open then presses a hero in the
 * profile's grid. Drags go through BootScene.Drag, with grid cells 50 units apart.
 */
using System;
using System.Linq;
using Assets._OutGame;
using Example;
using Galmetec.ServerEngine.Client.Model;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The equipment page of a hero, opened from the profile's hero grid, on the items the server
    /// gives a new profile: page 1 holds armors at 0,0 2,0 4,0, bow 6,0, staff 7,0, hammer 0,3,
    /// gloves 1,3 3,3, belt 5,3, boots 5,4, potion 7,3, bomb 7,4 (cells of 50 from the grid's corner).
    /// </summary>
    public class EquipmentTests
    {
        /// <summary>Logs in as Aria, the server's profile changed first.</summary>
        internal static BootScene LogIn(Action<JObject> profile = null)
        {
            // Engine and server are reset before Build so no objects or users remain from another
            // test.
            EngineLoop.Reset();
            GameServer.Reset();
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            // Aria is registered from another device first, so the server has a profile for the
            // callback to edit before this client logs in and loads it.
            GameServer.Instance.LoginByDeviceId("other device", "Aria");
            profile?.Invoke(ServerProfile());
            return LoginTests.LogIn(scene, "Aria");
        }

        /// <summary>Logs in and opens the hero's equipment page from the profile's hero grid.</summary>
        internal static BootScene Open(string hero = "Troll", Action<JObject> profile = null)
        {
            BootScene scene = LogIn(profile);
            scene.ProfileButton.DoClick();
            // Pressing the given hero's character button opens his equipment page; a frame runs
            // before the page is examined.
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == hero).characterButton.DoMouseDown();
            EngineLoop.Frame();
            return scene;
        }

        internal static JObject ServerProfile()
        {
            return (JObject)GameServer.Instance.Users[0]["Profile"];
        }

        private static InventoryDragableItem Find(BootScene scene, string defId)
        {
            return scene.FindItem(defId);
        }

        private static void Drag(InventoryDragableItem item, dfControl target, float x = 0, float y = 0)
        {
            BootScene.Drag(item, target, x, y);
        }

        private static void DragToCell(BootScene scene, string defId, int x, int y)
        {
            // Cells become offsets in the Grids control, 50 per cell: cell 2,6 is dropped at (100,
            // 300).
            Drag(Find(scene, defId), scene.Equipment.Grids, x * 50, y * 50);
        }

        private static string[] Shown(dfControl grid)
        {
            // Hidden controls are skipped, so worn or salvaged items are not listed.
            return grid.Controls.Where(c => c.IsVisible).Select(c => c.GetComponent<InventoryDragableItem>().Item.DefId).ToArray();
        }

        [Fact]
        public void PagesAndOverflowAreBuiltFromTheUsersItems()
        {
            BootScene scene = Open(profile: p =>
            {
                JArray items = (JArray)p["Inventory"]["Items"];
                // The staff moves to page 1, which makes a second ribbon; the bomb moves into the
                // overflow list flagged IsInOverflow; the plate armor moves into the Troll's hero
                // list, so it starts worn.
                items.First(i => (string)i["DefId"] == "OakStaff")["PageNo"] = 1;
                JToken bomb = items.First(i => (string)i["DefId"] == "FireBomb");
                bomb.Remove();
                bomb["IsInOverflow"] = true;
                ((JArray)p["Inventory"]["OverflowItems"]).Add(bomb);
                JToken plate = items.First(i => (string)i["DefId"] == "PlateArmor");
                plate.Remove();
                ((JArray)p["Heroes"]["Troll"]).Add(plate);
            });
            EquipmentMenu menu = scene.Equipment;
            Assert.True(Find(scene, "PlateArmor").IsEquipped && menu.Slots[0].IsEquipped);
            Assert.Equal("armor_equipped", scene.CharacterMenu.ArmorSlot.SpriteName);

            Assert.Equal(new[] { "1", "2" }, menu.RibbonsContainer.Controls.Select(r => r.GetComponentInChildren<dfLabel>().Text));
            // Of the 12 starting items, the staff, bomb and plate armor are elsewhere, leaving 9
            // on page 0.
            Assert.Equal(9, Shown(menu.GetPageControl(0)).Length);
            Assert.True(menu.GetPageControl(0).IsVisible);
            Assert.True(menu.OverflowRibbon.IsVisible);

            menu.RibbonsContainer.Controls[1].DoClick();
            Assert.Equal(new[] { "OakStaff" }, Shown(menu.GetPageControl(1)));
            Assert.False(menu.GetPageControl(0).IsVisible);

            menu.OverflowRibbon.DoClick();
            // The overflow page follows pages 0 and 1, so its index is 2.
            Assert.Equal(2, menu.CurrentPage);
            Assert.Equal(new[] { "FireBomb" }, Shown(menu.GetPageControl(2)));
        }

        [Fact]
        public void AnItemGoesIntoItsSlotWhenTheHeroCanUseItAndComesOffOntoTheGrid()
        {
            BootScene scene = Open();
            EquipmentMenu menu = scene.Equipment;
            EquipmentSlot armor = menu.Slots.First(s => s.ItemType == EquipmentItemType.Armor);

            // The Troll cannot use leather armor or the gauntlets, so neither drop equips
            // anything, and the armor is back in its cell 0,0.
            Drag(Find(scene, "LeatherArmor"), armor.Slot);
            Drag(Find(scene, "IronGauntlets"), menu.defaultSlot);
            Assert.Empty(menu.CurrentHero.EquippedItems);
            Assert.Equal(new Vector2(0, 0), Find(scene, "LeatherArmor").Item.Position);

            Drag(Find(scene, "PlateArmor"), armor.Slot);
            Assert.True(armor.IsEquipped && Find(scene, "PlateArmor").IsEquipped);
            Assert.Equal("armor_equipped", scene.CharacterMenu.ArmorSlot.SpriteName);
            Assert.Equal(new[] { "PlateArmor" }, menu.CurrentHero.EquippedItems.Select(i => i.DefId));
            Assert.DoesNotContain("PlateArmor", Shown(menu.GetPageControl(0)));
            // Equipping writes the item into the Troll's hero list on the server at once.
            Assert.Equal("PlateArmor", (string)ServerProfile()["Heroes"]["Troll"][0]["DefId"]);

            // Dropping the worn armor on a grid cell takes it off: slot and hero list empty, the
            // armor shows on page 0 again and the sprite falls back to armor_steel.
            DragToCell(scene, "PlateArmor", 4, 0);
            Assert.False(armor.IsEquipped);
            Assert.Empty(menu.CurrentHero.EquippedItems);
            Assert.Contains("PlateArmor", Shown(menu.GetPageControl(0)));
            Assert.Same(menu.GetPageControl(0), Find(scene, "PlateArmor").Control.Parent);
            Assert.Equal("armor_steel", scene.CharacterMenu.ArmorSlot.SpriteName);
            Assert.Empty(ServerProfile()["Heroes"]["Troll"]);
        }

        [Fact]
        public void AnItemMovesToFreeCellsButNotOntoATakenOne()
        {
            BootScene scene = Open();

            DragToCell(scene, "HealingPotion", 2, 6);
            Assert.Equal(new Vector2(2, 6), Find(scene, "HealingPotion").Item.Position);
            // The control's relative position is the cell times 50.
            Assert.Equal(new Vector3(100, 50 * 6), Find(scene, "HealingPotion").Control.RelativePosition);

            // Drops on taken cells leave the bomb at 7,4 and the belt at 5,3, and end the drag.
            DragToCell(scene, "FireBomb", 2, 6);
            DragToCell(scene, "RopeBelt", 1, 0);
            Assert.Equal(new Vector2(7, 4), Find(scene, "FireBomb").Item.Position);
            Assert.Equal(new Vector2(5, 3), Find(scene, "RopeBelt").Item.Position);
            Assert.False(scene.Equipment.IsDraggingItem);

            // Cell 7,3 is free once the potion has left it, so the bomb moves up.
            DragToCell(scene, "FireBomb", 7, 3);
            Assert.Equal(new Vector2(7, 3), Find(scene, "FireBomb").Item.Position);
        }

        [Fact]
        public void LeavingTheHerosPageSavesTheItemPositionsOnTheServer()
        {
            BootScene scene = Open();
            DragToCell(scene, "HealingPotion", 2, 6);
            // The server still has the potion's starting row 3 after the drop; positions are saved
            // only when the page is left.
            Assert.Equal(3, (int)ServerProfile()["Inventory"]["Items"].First(i => (string)i["DefId"] == "HealingPotion")["PosY"]);

            scene.Navigation.BackButton.DoMouseDown();
            EngineLoop.Frame();

            Assert.True(scene.ProfileMenu.IsVisible);
            JToken potion = ServerProfile()["Inventory"]["Items"].First(i => (string)i["DefId"] == "HealingPotion");
            Assert.Equal(new[] { 0, 2, 6 }, new[] { (int)potion["PageNo"], (int)potion["PosX"], (int)potion["PosY"] });

            // Another hero's page shows the same inventory.
            scene.ProfileMenu.ProfileCharacterListItems[2].characterButton.DoMouseDown();
            Assert.Equal("Dryad", scene.Equipment.CurrentHero.HeroDefId);
            // With nothing worn, all 12 starting items show on page 0.
            Assert.Equal(12, Shown(scene.Equipment.GetPageControl(0)).Length);
            Assert.Equal(new Vector2(2, 6), Find(scene, "HealingPotion").Item.Position);
        }

        [Fact]
        public void SalvagingTakesTheItemAwayAndGivesItsReagentsArmorAndWeaponsAfterAConfirm()
        {
            BootScene scene = Open();
            EquipmentMenu menu = scene.Equipment;
            int Reagent(string type) => ServiceManager.OutGameUserProfile.Reagents.First(r => r.Type == type).Quantity;
            // The Water count before salvaging; Earth and Fire are later expected at this same
            // count plus their gains.
            int daily = Reagent("Water");

            // The potion is salvaged at once, without a dialog, and gives one Water both in the
            // client profile and on the server.
            Drag(Find(scene, "HealingPotion"), menu.SalvageRibbon);
            Assert.DoesNotContain("HealingPotion", Shown(menu.GetPageControl(0)));
            Assert.DoesNotContain(ServiceManager.OutGameUserProfile.Inventory.Items, i => i.DefId == "HealingPotion");
            Assert.Equal(daily + 1, Reagent("Water"));
            Assert.Equal(daily + 1, (int)ServerProfile()["Reagents"].First(r => (string)r["Type"] == "Water")["Quantity"]);

            // The plate armor asks for a confirm first and stays on the page until Buttons[1] is
            // clicked and a frame has run.
            Drag(Find(scene, "PlateArmor"), menu.SalvageRibbon);
            Assert.True(scene.Dialog.IsVisible);
            Assert.StartsWith("Salvage items to receive resources", scene.Dialog.Text.Text);
            Assert.Contains("PlateArmor", Shown(menu.GetPageControl(0)));
            scene.Dialog.Buttons[1].DoClick();
            EngineLoop.Frame();
            Assert.DoesNotContain("PlateArmor", Shown(menu.GetPageControl(0)));
            Assert.Equal(new[] { daily + 4, daily + 2 }, new[] { Reagent("Earth"), Reagent("Fire") });
            // The header's main resource shows the Water count, daily + 1.
            Assert.Equal((daily + 1).ToString(), scene.Header.resourceMain.Text);

            // The server no longer has the bow: it comes back with a message.
            ((JArray)ServerProfile()["Inventory"]["Items"]).First(i => (string)i["DefId"] == "HuntingBow").Remove();
            Drag(Find(scene, "HuntingBow"), menu.SalvageRibbon);
            scene.Dialog.Buttons[1].DoClick();
            EngineLoop.Frame();
            Assert.Contains("HuntingBow", Shown(menu.GetPageControl(0)));
            // The failed salvage is reported through the tutorial popup.
            Assert.True(scene.TutorialPopup.IsVisible);
        }

        [Fact]
        public void SalvagingAWornItemFreesItsSlotForTheNextHero()
        {
            BootScene scene = Open();
            EquipmentSlot armor = scene.Equipment.Slots.First(s => s.ItemType == EquipmentItemType.Armor);
            // Salvaging the worn armor frees the slot, shown by its Mark, so the Dryad can then
            // wear the chain mail and the Mark hides.
            Drag(Find(scene, "PlateArmor"), armor.Slot);
            Drag(Find(scene, "PlateArmor"), scene.Equipment.SalvageRibbon);
            scene.Dialog.Buttons[1].DoClick();
            EngineLoop.Frame();
            Assert.True(armor.Mark.IsVisible);

            scene.Navigation.BackButton.DoMouseDown();
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == "Dryad").characterButton.DoMouseDown();
            EngineLoop.Frame();
            Drag(Find(scene, "ChainMail"), armor.Slot);
            Assert.Equal(new[] { "ChainMail" }, scene.Equipment.CurrentHero.EquippedItems.Select(i => i.DefId));
            Assert.False(armor.Mark.IsVisible);
        }

        [Fact]
        public void APendingSalvageHidesOnlyItsOwnItemAndTakesItFromTheHeroItCameFrom()
        {
            BootScene scene = Open(profile: p =>
            {
                JArray items = (JArray)p["Inventory"]["Items"];
                JToken copy = items.First(i => (string)i["DefId"] == "PlateArmor").DeepClone();
                // Same DefId but a different Id, on page 1: hiding the salvaged armor must go by
                // the item, not by its DefId.
                copy["Id"] = "copy";
                copy["PageNo"] = 1;
                items.Add(copy);
            });
            EquipmentMenu menu = scene.Equipment;
            Drag(Find(scene, "PlateArmor"), menu.Slots[0].Slot);
            Drag(Find(scene, "PlateArmor"), menu.SalvageRibbon);
            scene.Dialog.Buttons[1].DoClick();

            // The reply comes on the next frame: the other plate armor still shows, and the worn one
            // leaves the Troll although the Dryad is chosen by then.
            menu.RibbonsContainer.Controls[1].DoClick();
            Assert.Equal(new[] { "PlateArmor" }, Shown(menu.GetPageControl(1)));
            scene.Navigation.BackButton.DoMouseDown();
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == "Dryad").characterButton.DoMouseDown();
            EngineLoop.Frame();
            Assert.Empty(ServiceManager.OutGameUserProfile.Heroes["Troll"]);
        }

        [Fact]
        public void APageGivenNoHeroKeepsItsHero()
        {
            BootScene scene = Open();
            // A null hero leaves the page on the Troll.
            scene.Equipment.InitWithHeroInitValues(null);
            Assert.Equal("Troll", scene.Equipment.CurrentHero.HeroDefId);
        }

        [Fact]
        public void NamesTakeTheirTiersColoursAndIconsTheirElementOrGrey()
        {
            BootScene scene = Open(profile: p =>
            {
                JToken belt = p["Inventory"]["Items"].First(i => (string)i["DefId"] == "RopeBelt");
                belt["IsRandom"] = true;
                belt["ProficiencyTier"] = "Tier2";
                // The belt becomes a random Tier2 item, coloured gold; the potion's ofFire suffix
                // becomes its icon's mask texture.
                p["Inventory"]["Items"].First(i => (string)i["DefId"] == "HealingPotion")["SuffixType"] = "ofFire";
            });
            UIColors colors = UIColors.instance;
            (string, Color32) Top(string defId) => (defId, Find(scene, defId).NameLabel.Color);

            // Top colours by tier: leather steel, chain mail silver, the random Tier2 belt gold,
            // plate armor and hammer set.
            Assert.Equal(new[] { ("LeatherArmor", (Color32)colors.SteelTierTopColor), ("ChainMail", (Color32)colors.SilverTierTopColor), ("RopeBelt", (Color32)colors.GoldTierTopColor), ("PlateArmor", (Color32)colors.SetTierTopColor), ("WarHammer", (Color32)colors.SetTierTopColor) },
                new[] { Top("LeatherArmor"), Top("ChainMail"), Top("RopeBelt"), Top("PlateArmor"), Top("WarHammer") });
            Assert.Equal((Color32)colors.SetTierBottomColor, Find(scene, "PlateArmor").NameLabel.BottomColor);

            Material Icon(string defId) => Find(scene, defId).Icon.Material;
            Assert.Equal("ofFire", Icon("HealingPotion").GetTexture("_Mask").name);
            Assert.Equal("HealingPotion", Icon("HealingPotion").GetTexture("_MainTex").name);
            Assert.Equal("PlateArmor", Icon("PlateArmor").GetTexture("_Mask").name);
            Assert.Null(Icon("IronGauntlets").GetTexture("_Mask"));
            // The gauntlets have no mask texture and are tinted grey, 99,99,99, while the plate
            // armor keeps its own mask and a white tint.
            Assert.Equal(new Color32(99, 99, 99, 255), Find(scene, "IronGauntlets").Icon.Color);
            Assert.Equal(new Color32(255, 255, 255, 255), Find(scene, "PlateArmor").Icon.Color);
        }
    }
}
