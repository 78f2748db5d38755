using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.Profile
{
    using Item = Galmetec.ServerEngine.Client.Model.Item;

    /// <summary>
    /// A hero's menu: brought in for a hero, it names the hero and hands it to its pages (the
    /// equipment page is its first child). It keeps the slot art and the skins of the hero model;
    /// leaving it saves the item positions changed on the equipment page.
    /// </summary>
    public class UICharacterMenu : UIMenu
    {
        public FilterPanel filterPanel;

        public dfLabel CharacterNameLabel;

        public dfSprite ArmorSlot;

        public dfSprite WeaponSlot;

        public dfSprite CharacterNameSlot;

        public string ArmorSlotNameSteel;

        public string WeaponSlotNameSteel;

        public string ArmorSlotNameEquipped;

        public string WeaponSlotNameEquipped;

        public GameObject HeroModel;

        /// <summary>Set while the hero is changed from this menu: the equipment page keeps its page.</summary>
        public bool isCharacterChangedFromCharacterMenu;

        public Hero Hero { get; private set; }

        public string LastLoadedSkinArmor { get; private set; }

        public string LastLoadedSkinWeapon { get; private set; }

        public void BringIn(Hero hero)
        {
            foreach (UICharacterMenuPage page in GetComponentsInChildren<UICharacterMenuPage>(true))
            {
                if (Hero != null)
                {
                    page.Clear();
                }
                page.InitWithHeroInitValues(hero);
            }
            Hero = hero;
            CharacterNameLabel.Text = hero.GetEntityName();
            string armorSkin = "", weaponSkin = "";
            foreach (Item item in hero.EquippedItems)
            {
                PlaceItem(item.ItemType);
                armorSkin = item.ItemType == EquipmentItemType.Armor ? item.SkinName : armorSkin;
                weaponSkin = item.ItemType == EquipmentItemType.Weapon ? item.SkinName : weaponSkin;
            }
            DownloadSkin(hero.HeroInitDataValues, armorSkin, weaponSkin);
            // The menu brings its first page in by itself only the first time.
            bool reopened = CurrentChild != null;
            BringIn();
            if (reopened)
            {
                InitialChild.BringIn();
            }
        }

        public override void Hide()
        {
            base.Hide();
            EquipmentMenu.instance.SaveItemsPosition();
        }

        /// <summary>An armor or weapon put on the hero shows in its slot's art.</summary>
        public void PlaceItem(EquipmentItemType type)
        {
            if (type == EquipmentItemType.Armor)
            {
                ArmorSlot.SpriteName = ArmorSlotNameEquipped;
            }
            else if (type == EquipmentItemType.Weapon)
            {
                WeaponSlot.SpriteName = WeaponSlotNameEquipped;
            }
        }

        /// <summary>Dresses the hero model in the skins; an empty skin leaves its slot's art bare.</summary>
        public void DownloadSkin(HeroInitValues hero, string armorSkin, string weaponSkin)
        {
            LastLoadedSkinArmor = armorSkin;
            LastLoadedSkinWeapon = weaponSkin;
            if (armorSkin.IsEmptyOrNull())
            {
                ArmorSlot.SpriteName = ArmorSlotNameSteel;
            }
            if (weaponSkin.IsEmptyOrNull())
            {
                WeaponSlot.SpriteName = WeaponSlotNameSteel;
            }
        }

        public void ToggleHeroModel()
        {
            HeroModel.SetActive(!HeroModel.activeSelf);
        }
    }
}
