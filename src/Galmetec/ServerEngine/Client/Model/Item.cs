using Assets._OutGame;
using Newtonsoft.Json;
using UnityEngine;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The element an item's name ends with ("... of Fire"); random items have one.</summary>
    public enum SuffixType
    {
        None,
        ofEarth,
        ofWater,
        ofAir,
        ofThunder,
        ofFire
    }

    /// <summary>
    /// One of the player's equipment items as the server answers it: its definition's values and
    /// its place in the inventory (page, top-left cell, or the overflow).
    /// </summary>
    public class Item
    {
        public string Id { get; set; }

        public string DefId { get; set; }

        public EquipmentItemType ItemType { get; set; }

        public EquipmentItemProficiencyTier ProficiencyTier { get; set; }

        public EquipmentItemWeight ItemWeight { get; set; }

        public int SizeX { get; set; }

        public int SizeY { get; set; }

        /// <summary>The hero the item is bound to; empty for any hero.</summary>
        public string HeroDefId { get; set; }

        public string SkinName { get; set; }

        public bool IsRandom { get; set; }

        public SuffixType SuffixType { get; set; }

        public int PageNo { get; set; }

        public int PosX { get; set; }

        public int PosY { get; set; }

        public bool IsInOverflow { get; set; }

        [JsonIgnore]
        public string Type
        {
            get { return ItemType.ToString(); }
        }

        [JsonIgnore]
        public Vector2 Size
        {
            get { return new Vector2(SizeX, SizeY); }
        }

        [JsonIgnore]
        public Vector2 Position
        {
            get { return new Vector2(PosX, PosY); }
        }

        [JsonIgnore]
        public Texture2D Texture
        {
            get { return Singleton<TextureManager>.instance.GetTexture(DefId); }
        }
    }
}
