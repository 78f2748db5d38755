/*
 * Builds the profile hero grid, the hero's menu with its equipment page, and the shop, and offers
 * helpers that describe them or drag an inventory item as a player would. BuildProfile reads
 * scene.MainMenu and scene.TutorialPopup, so it runs after BuildMainMenu. The prefabs it makes
 * (hero card, placeholder, shop ribbon, inventory item, page ribbon) sit under an inactive Prefabs
 * object and are handed to the menus to copy. Equipment controls are placed at fixed coordinates
 * with Place. Each slot's item type follows its order in slotRects. Drag moves a control between
 * mouse down and mouse up and then runs one engine frame.
 */
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Champion;
using _GUI._Daikon.Menu.Profile;
using Assets._GUI._Daikon.Menu.Shop;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using CharacterMenuScreen = Assets._OutGame._GUI._Daikon.Menu.Profile.UICharacterMenu;

namespace Example
{
    /// <summary>
    /// The profile of the boot scene, reached by the main menu's profile button: the hero grid
    /// (role tabs, page arrows), the hero's menu (role tabs that the pad's shoulder buttons step)
    /// with its equipment page (hero slots, inventory grid 8 x 7 cells of 50, page ribbons, salvage
    /// and overflow ribbons), the shop it sends to (product ribbons and the selected product), the
    /// item colours and the prefabs the pages instantiate.
    /// </summary>
    public partial class BootScene
    {
        public dfButton ProfileButton;
        public UIProfileMenu ProfileMenu;
        public CharacterMenuScreen CharacterMenu;
        public EquipmentMenu Equipment;
        public UIShopMenu Shop;

        private static void BuildProfile(BootScene scene)
        {
            // Each item tier gets a top and a bottom colour.
            UIColors colors = Child(scene.Root, "UIColors").AddComponent<UIColors>();
            colors.SteelTierTopColor = new Color32(200, 200, 210, 255);
            colors.SteelTierBottomColor = new Color32(110, 110, 120, 255);
            colors.SilverTierTopColor = new Color32(240, 240, 250, 255);
            colors.SilverTierBottomColor = new Color32(160, 170, 180, 255);
            colors.GoldTierTopColor = new Color32(255, 230, 120, 255);
            colors.GoldTierBottomColor = new Color32(200, 140, 20, 255);
            colors.SetTierTopColor = new Color32(140, 255, 140, 255);
            colors.SetTierBottomColor = new Color32(30, 150, 60, 255);
            // Map makes a blank 64 × 64 RGB24 texture without mipmaps that carries the given name,
            // one for each map field below.
            Texture2D Map(string name) => new Texture2D(64, 64, TextureFormat.RGB24, false) { name = name };
            colors.OfEarthMapTexture = Map("ofEarth");
            colors.OfWaterMapTexture = Map("ofWater");
            colors.OfAirMapTexture = Map("ofAir");
            colors.OfThunderMapTexture = Map("ofThunder");
            colors.OfFireMapTexture = Map("ofFire");

            // Objects under this inactive parent are inactive in the hierarchy, so the prefabs
            // only serve as sources for copies.
            GameObject prefabs = Child(scene.Root, "Prefabs");
            prefabs.SetActive(false);
            UIMenu main = scene.MainMenu;
            // The profile button sits on the main menu and opens the profile by its type.
            scene.ProfileButton = Control<dfButton>(main, "Profile");
            scene.ProfileButton.Click += (control, args) => UIMenuManager.GoToMenu(UIMenuType.Profile);

            UIProfileMenu profile = scene.ProfileMenu = Menu<UIProfileMenu>(scene, UIMenuType.Profile, GameStateType.MainMenu);
            profile.ParentMenu = main;
            profile.CharactersList = Control<dfScrollPanel>(profile, "Heroes");
            // The heroes list becomes a UISection, and it is the only section given to the
            // profile's section navigation below.
            profile.CharactersList.gameObject.AddComponent<UISection>();
            profile.ambientSparks = Child(profile.gameObject, "Sparks").AddComponent<ParticleSystem>();
            // Three hero names are listed as placeholders for heroes still to come.
            profile.placeholderChars = new List<string> { "Vampire", "Golem", "Siren" };
            // Starts empty; the pager's two buttons are added to it once they exist.
            profile.DisableWhenTurningPage = new List<dfControl>();
            profile.filterPanel = RoleTabs(profile);
            PageChanger pager = profile.PagesChanger = Element<PageChanger>(profile, "Pages");
            // The pager keeps a reference back to the profile whose pages it turns.
            pager.ProfileMenu = profile;
            pager.previousButton = Control<dfButton>(pager, "Previous");
            pager.nextButton = Control<dfButton>(pager, "Next");
            profile.DisableWhenTurningPage.AddRange(new dfControl[] { pager.previousButton, pager.nextButton });
            UIProfileMenuSectionNavigation sectionNavigation = profile.SectionNavigation = profile.gameObject.AddComponent<UIProfileMenuSectionNavigation>();
            sectionNavigation.sections = new[] { profile.CharactersList.GetComponent<UISection>() };
            sectionNavigation.PreviousSectionButtonTypes = new List<PadController.ControllerButtons>();
            // Both lists are empty, so no pad button is listed for stepping sections.
            sectionNavigation.NextSectionButtonTypes = new List<PadController.ControllerButtons>();

            // A hero card is a 100 × 120 button with a section control; DescribeProfile later
            // reads the name label and lock mark of its copies.
            GameObject card = Child(prefabs, "HeroCard");
            card.AddComponent<dfButton>().Size = new Vector2(100, 120);
            card.AddComponent<UISectionControl>();
            ProfileCharacterListItem cardItem = card.AddComponent<ProfileCharacterListItem>();
            cardItem.characterButton = Control<dfButton>(cardItem, "Portrait");
            cardItem.nameLabel = Control<dfLabel>(cardItem, "Name");
            cardItem.lockMark = Control<dfSprite>(cardItem, "Lock");
            profile.profileCharacterListItem = card;
            GameObject placeholder = Child(prefabs, "HeroToCome");
            placeholder.AddComponent<dfPanel>();
            // The placeholder card has only a name label, on a plain dfPanel.
            placeholder.AddComponent<ProfileCharacterListPlaceholder>().nameLabel = Control<dfLabel>(placeholder.transform, "Name");
            profile.profileCharacterListPlaceholder = placeholder;

            // The shop is the main menu's child; its ribbon prefab uses the "shop_ribbon" sprite
            // and has an active marker and a number label, which DescribeShop reads.
            scene.Shop = Menu<UIShopMenu>(scene, UIMenuType.ShopMenu, GameStateType.MainMenu);
            scene.Shop.ParentMenu = main;
            scene.Shop.HeroLabel = Control<dfLabel>(scene.Shop, "Hero");
            scene.Shop.RibbonsContainer = Control<dfPanel>(scene.Shop, "Ribbons");
            scene.Shop.ProductNameLabel = Control<dfLabel>(scene.Shop, "ProductName");
            scene.Shop.ProductReagentsLabel = Control<dfLabel>(scene.Shop, "ProductReagents");
            scene.Shop.ProductPriceLabel = Control<dfLabel>(scene.Shop, "ProductPrice");
            GameObject shopRibbon = Child(prefabs, "ShopRibbon");
            shopRibbon.AddComponent<dfButton>();
            UIShopSkinRibbon shopRibbonItem = shopRibbon.AddComponent<UIShopSkinRibbon>();
            shopRibbonItem.Ribbon = Control<dfSprite>(shopRibbonItem, "Ribbon");
            shopRibbonItem.Ribbon.SpriteName = "shop_ribbon";
            shopRibbonItem.ActiveRibbon = Control<dfSprite>(shopRibbonItem, "Active");
            shopRibbonItem.Number = Control<dfLabel>(shopRibbonItem, "Number");
            scene.Shop.RibbonPrefab = shopRibbon;

            // Clicking a hero on the profile leads to this menu through onCharacterClickMenu.
            CharacterMenuScreen character = scene.CharacterMenu = Menu<CharacterMenuScreen>(scene, UIMenuType.Character, GameStateType.MainMenu);
            character.ParentMenu = main;
            profile.onCharacterClickMenu = character;
            FilterPanel roles = character.filterPanel = RoleTabs(character);
            // All three role checkboxes share one GroupContainer, the FilterPanel's own dfPanel.
            roles.leftFilter.GroupContainer = roles.middleFilter.GroupContainer = roles.rightFilter.GroupContainer = roles.GetComponent<dfControl>();
            character.gameObject.AddComponent<UICharacterMenuSectionNavigation>();
            character.CharacterNameLabel = Control<dfLabel>(character, "Name");
            character.CharacterNameSlot = Control<dfSprite>(character, "NamePlate");
            character.HeroModel = Child(character.gameObject, "HeroModel");
            // Sprite names for the armor and weapon slots in their steel and equipped looks.
            character.ArmorSlotNameSteel = "armor_steel";
            character.WeaponSlotNameSteel = "weapon_steel";
            character.ArmorSlotNameEquipped = "armor_equipped";
            character.WeaponSlotNameEquipped = "weapon_equipped";

            // The equipment page is an element rather than a menu; it is the character menu's
            // InitialChild and points back to it twice, as ParentMenu and as CharacterMenu.
            EquipmentMenu equipment = scene.Equipment = Element<EquipmentMenu>(character, "Equipment");
            equipment.ParentMenu = character;
            character.InitialChild = equipment;
            equipment.CharacterMenu = character;
            equipment.HeroViewPanel = Place<dfPanel>(equipment, "HeroView", 0, 0, 450, 600);
            equipment.Slots = new List<EquipmentSlot>();
            // Each row is x, y, width and height for one slot, inside the 450 × 600 hero view.
            float[][] slotRects = { new float[] { 175, 150, 100, 150 }, new float[] { 60, 150, 50, 150 }, new float[] { 330, 150, 100, 100 }, new float[] { 175, 320, 100, 50 }, new float[] { 330, 320, 100, 100 }, new float[] { 60, 320, 50, 50 }, new float[] { 60, 390, 50, 50 } };
            for (int i = 0; i < slotRects.Length; i++)
            {
                // The slot at index i gets item type i + 1, so the first rect holds type 1 and the
                // seventh holds type 7; each slot is named after its type plus "Slot".
                var type = (EquipmentItemType)(i + 1);
                float[] r = slotRects[i];
                dfPanel slot = Place<dfPanel>(equipment.HeroViewPanel, type + "Slot", r[0], r[1], r[2], r[3]);
                equipment.Slots.Add(new EquipmentSlot { ItemType = type, Slot = slot, Mark = Control<dfSprite>(slot, "Empty") });
            }
            // The first two slots (types 1 and 2) hold the armor and weapon frames and also serve
            // as the armor and weapon slot controls.
            character.ArmorSlot = Control<dfSprite>(equipment.Slots[0].Slot, "Frame");
            character.WeaponSlot = Control<dfSprite>(equipment.Slots[1].Slot, "Frame");
            equipment.ArmorSlotControl = equipment.Slots[0].Slot;
            equipment.WeaponSlotControl = equipment.Slots[1].Slot;
            equipment.defaultSlot = Place<dfPanel>(equipment.HeroViewPanel, "Hero", 150, 450, 150, 120);
            // The grid area is 400 × 350, which at 50 per cell gives 8 columns and 7 rows.
            equipment.Grids = Place<dfPanel>(equipment, "Grids", 500, 100, 400, 350);
            equipment.RibbonsContainer = Place<dfPanel>(equipment, "PageRibbons", 500, 470, 400, 40);
            equipment.SalvageRibbon = Place<dfButton>(equipment, "Salvage", 800, 520, 100, 40);
            equipment.OverflowRibbon = Place<dfButton>(equipment, "Overflow", 920, 100, 60, 60);
            // The overflow ribbon shows the overflow page when clicked.
            equipment.OverflowRibbon.Click += (control, args) => equipment.DisplayOverflowPage();
            // The cell highlight starts at the grid's corner (500, 100).
            equipment.InventoryEmptySlotHighlight = Place<dfSprite>(equipment, "CellHighlight", 500, 100, 48, 52);
            equipment.DraggingMask = Place<dfPanel>(equipment, "DraggingMask", 0, 0, 1000, 700);
            equipment.InventoryItemTooltip = Element<InventoryItemTooltip>(equipment, "Tooltip");
            equipment.CraftingMenu = Element<CraftingMenu>(equipment, "Crafting");
            // The equipment page, its tooltip and the crafting menu all start hidden; the drag
            // layer is added beside them and is not kept in a field.
            equipment.Control.Hide();
            equipment.InventoryItemTooltip.Control.Hide();
            equipment.CraftingMenu.Control.Hide();
            Element<InventoryCommonDrag>(character, "DragLayer");

            GameObject item = Child(prefabs, "InventoryItem");
            item.AddComponent<dfPanel>();
            InventoryDragableItem dragable = item.AddComponent<InventoryDragableItem>();
            dragable.Icon = Control<dfTextureSprite>(dragable, "Icon");
            // The icon gets its own material from the "ItemIcon" shader, and both texture slots
            // named by UIColors are cleared.
            dragable.Icon.Material = new Material(Shader.Find("ItemIcon"));
            dragable.Icon.Material.SetTexture(colors.MainTexturePropertyName, null);
            dragable.Icon.Material.SetTexture(colors.MaskTexturePropertyName, null);
            dragable.NameLabel = Control<dfLabel>(dragable, "Name");
            equipment.InventoryItemPrefab = item;
            // A page ribbon is a checkbox with a number label; DescribeEquipment counts these
            // ribbons as pages.
            GameObject ribbon = Child(prefabs, "PageRibbon");
            ribbon.AddComponent<dfCheckbox>();
            Control<dfLabel>(ribbon.transform, "Number");
            equipment.InventoryRibbonPrefab = ribbon;

            // The field is declared with another popup type, so it is cast back to the Assets type
            // it was built as.
            var tutorialPopup = (Assets._OutGame._GUI._Daikon.Popup.UITutorialPopup)scene.TutorialPopup;
            tutorialPopup.Text = Control<dfLabel>(tutorialPopup, "Text");
            tutorialPopup.OkButton = Control<dfButton>(tutorialPopup, "OK");
        }

        /// <summary>A menu's three role tabs: power, range, melee.</summary>
        private static FilterPanel RoleTabs(UIMenu menu)
        {
            // Power, Range and Melee fill the left, middle and right filters; both the profile and
            // the character menu use this.
            FilterPanel filters = Element<FilterPanel>(menu, "Roles");
            filters.leftFilter = Control<dfCheckbox>(filters, "Power");
            filters.middleFilter = Control<dfCheckbox>(filters, "Range");
            filters.rightFilter = Control<dfCheckbox>(filters, "Melee");
            return filters;
        }

        private static T Place<T>(Component parent, string name, float x, float y, float width, float height) where T : dfControl
        {
            // Builds the control with Control, then sets its position relative to its parent and
            // its size.
            T control = Control<T>(parent, name);
            control.RelativePosition = new Vector3(x, y);
            control.Size = new Vector2(width, height);
            return control;
        }

        /// <summary>The hero grid as the player sees it: the cards of the page shown (locked ones marked).</summary>
        public string DescribeProfile()
        {
            // Only visible controls count, and any without a ProfileCharacterListItem, such as
            // placeholders, are dropped. The page number is actualPage + 1, and ", next page ->"
            // is added while the next button is visible.
            var cards = ProfileMenu.CharactersList.Controls.Where(c => c.IsVisible).Select(c => c.GetComponent<ProfileCharacterListItem>());
            return "page " + (ProfileMenu.actualPage + 1) + ": " + string.Join(", ", cards.Where(c => c != null).Select(c => c.nameLabel.Text + (c.lockMark.IsVisible ? " (locked)" : "")))
                + (ProfileMenu.PagesChanger.nextButton.IsVisible ? ", next page ->" : "");
        }

        /// <summary>An item's control on the equipment page.</summary>
        public InventoryDragableItem FindItem(string defId)
        {
            // The `i &&` test uses Unity's object truth to skip destroyed entries; First throws
            // when no item matches defId.
            return Equipment.InventoryDragableItems.First(i => i && i.Item.DefId == defId);
        }

        /// <summary>Picks the item up and drops it at x, y of the target control, as the player drags it.</summary>
        public static void Drag(InventoryDragableItem item, dfControl target, float x = 0, float y = 0)
        {
            // Moves the item between mouse down and mouse up. The position is converted to the
            // item's parent space: with the target at screen (600, 150), the parent at (500, 100)
            // and x = 10, the item lands at (110, 50). One frame then runs.
            item.Control.DoMouseDown();
            Rect to = target.GetScreenRect(), parent = item.Control.Parent.GetScreenRect();
            item.Control.RelativePosition = new Vector3(to.x + x - parent.x, to.y + y - parent.y);
            item.Control.DoMouseUp();
            EngineLoop.Frame();
        }

        /// <summary>The shop as the player sees it: the hero, the ribbons (the selected one marked) and the selected product.</summary>
        public string DescribeShop()
        {
            // Each ribbon shows its number and is marked "(selected)" while its active sprite is
            // visible; an empty price reads "(not listed)".
            var ribbons = Shop.RibbonsContainer.Controls.Select(c => c.GetComponent<UIShopSkinRibbon>()).Select(r => r.Number.Text + (r.ActiveRibbon.IsVisible ? " (selected)" : ""));
            return Shop.HeroLabel.Text + " | ribbons " + string.Join(", ", ribbons) + " | " + Shop.ProductNameLabel.Text + ", " + Shop.ProductReagentsLabel.Text + " reagents, store price "
                + (Shop.ProductPriceLabel.Text.Length > 0 ? Shop.ProductPriceLabel.Text : "(not listed)");
        }

        /// <summary>The equipment page as the player sees it: the hero, its slots and the page of the inventory shown.</summary>
        public string DescribeEquipment()
        {
            // An empty slot shows "-"; a filled one shows the name label of the item equipped in
            // it.
            var slots = Equipment.Slots.Select(s => s.ItemType + ": " + (s.IsEquipped ? Equipment.GetEquippedDragableItem(s.ItemType).NameLabel.Text : "-"));
            // Lists the items on the current page with size and position; an item is marked
            // "(can't use)" when there is no current hero or it doesn't fit that hero.
            var items = Equipment.GetPageControl(Equipment.CurrentPage).Controls.Select(c => c.GetComponent<InventoryDragableItem>())
                .Select(i => i.NameLabel.Text + " " + i.Item.SizeX + "x" + i.Item.SizeY + " at " + i.Item.PosX + "," + i.Item.PosY + (Equipment.CurrentHero != null && EquipmentMenu.IsItemCompatibleWithHero(Equipment.CurrentHero, i.Item) ? "" : " (can't use)"));
            // The page is CurrentPage + 1 out of the ribbon count, so page 0 with 3 ribbons reads
            // "page 1 of 3".
            return CharacterMenu.CharacterNameLabel.Text + " | " + string.Join(", ", slots) + " | page " + (Equipment.CurrentPage + 1) + " of " + Equipment.RibbonsContainer.Controls.Count
                + ": " + string.Join(", ", items) + (Equipment.OverflowRibbon.IsVisible ? " | items in the overflow" : "");
        }
    }
}
