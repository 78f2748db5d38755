/*
 * Holds colors and textures set in the Inspector for styling item labels and icon sprites.
 * SetUpLabelGradient picks a label's top and bottom gradient colors by the item's proficiency
 * tier. The tint methods write a main and a mask texture into a sprite's material, using the two
 * property names, and set the sprite color: opaque white when compatible, opaque grey with no mask
 * when incompatible.
 */
using Galmetec.ServerEngine.Client.Model;
using System;
using UnityEngine;

public class UIColors : Singleton<UIColors>
{
    public Color SetTierTopColor;
    public Color SetTierBottomColor;
    public Color GoldTierTopColor;
    public Color GoldTierBottomColor;
    public Color SilverTierTopColor;
    public Color SilverTierBottomColor;
    public Color SteelTierTopColor;
    public Color SteelTierBottomColor;
    public Color SuffixOfEarthColor;
    public Texture2D OfEarthMapTexture;
    public Color SuffixOfWaterColor;
    public Texture2D OfWaterMapTexture;
    public Color SuffixOfAirColor;
    public Texture2D OfAirMapTexture;
    public Color SuffixOfThunderColor;
    public Texture2D OfThunderMapTexture;
    public Color SuffixOfFireColor;
    public Texture2D OfFireMapTexture;
    /// <summary>
    /// These names must match properties on the sprite's material; SetupIconTint checks for both
    /// before tinting.
    /// </summary>
    public string MainTexturePropertyName = "_MainTex";
    public string MaskTexturePropertyName = "_Mask";
    /// <summary>
    /// Opaque grey used for incompatible items; CompatibleColor is opaque white.
    /// </summary>
    private static Color32 IncompatibleColor = new Color32(99, 99, 99, byte.MaxValue);
    private static Color32 CompatibleColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);

    public void SetUpLabelGradient(Item item, dfLabel label)
    {
        // A tier outside Tier0 to Tier3 throws.
        Color32 topColor;
        Color32 bottomColor;
        // Tier0 uses steel colors and Tier1 silver. Tier2 uses gold when the item is random and
        // set colors otherwise. Tier3 always uses set colors.
        switch (item.ProficiencyTier)
        {
            case EquipmentItemProficiencyTier.Tier0:
                topColor = this.SteelTierTopColor;
                bottomColor = this.SteelTierBottomColor;
                break;
            case EquipmentItemProficiencyTier.Tier1:
                topColor = this.SilverTierTopColor;
                bottomColor = this.SilverTierBottomColor;
                break;
            case EquipmentItemProficiencyTier.Tier2:
                if (item.IsRandom)
                {
                    topColor = this.GoldTierTopColor;
                    bottomColor = this.GoldTierBottomColor;
                    break;
                }
                topColor = this.SetTierTopColor;
                bottomColor = this.SetTierBottomColor;
                break;
            case EquipmentItemProficiencyTier.Tier3:
                topColor = this.SetTierTopColor;
                bottomColor = this.SetTierBottomColor;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        label.Color = topColor;
        label.BottomColor = bottomColor;
    }

    public void SetupIconTint(Item item, dfTextureSprite sprite)
    {
        // Logs a warning and changes nothing if the item or sprite is null or the material lacks
        // either property.
        if (item == null || sprite == null || (!sprite.Material.HasProperty(this.MainTexturePropertyName) || !sprite.Material.HasProperty(this.MaskTexturePropertyName)))
        {
            Debug.LogWarning("Couldn't tint item!");
        }
        else
        {
            // Starts as the item's own texture and is replaced only for the five listed suffixes.
            // For any other suffix, the item texture ends up as both main and mask.
            Texture2D mainTexture = item.Texture;
            switch (item.SuffixType)
            {
                case SuffixType.ofEarth:
                    mainTexture = this.OfEarthMapTexture;
                    break;
                case SuffixType.ofWater:
                    mainTexture = this.OfWaterMapTexture;
                    break;
                case SuffixType.ofAir:
                    mainTexture = this.OfAirMapTexture;
                    break;
                case SuffixType.ofThunder:
                    mainTexture = this.OfThunderMapTexture;
                    break;
                case SuffixType.ofFire:
                    mainTexture = this.OfFireMapTexture;
                    break;
            }
            // Passes the item texture as the main texture and the chosen suffix texture as the
            // mask.
            this.SetTint(sprite, item.Texture, mainTexture);
        }
    }

    public void ClearTint(Item item, dfTextureSprite sprite)
    {
        // Uses the item texture for both slots and resets the color to white, with no null checks.
        this.SetTint(sprite, item.Texture, item.Texture);
    }

    public void SetIncompatibleTint(Item item, dfTextureSprite sprite)
    {
        sprite.Material.SetTexture(this.MainTexturePropertyName, item.Texture);
        // Removes the mask and greys the sprite through its color.
        sprite.Material.SetTexture(this.MaskTexturePropertyName, null);
        sprite.Color = UIColors.IncompatibleColor;
    }

    public void SetTint(dfTextureSprite sprite, Texture mainTexture, Texture maskTexture)
    {
        sprite.Material.SetTexture(this.MainTexturePropertyName, mainTexture);
        sprite.Material.SetTexture(this.MaskTexturePropertyName, maskTexture);
        sprite.Color = UIColors.CompatibleColor;
    }

    public void SetCompatibilityTint(Item item, bool isCompatible, dfTextureSprite sprite)
    {
        // Compatible items get the item texture in both slots; incompatible ones get the grey
        // tint.
        if (isCompatible)
            this.ClearTint(item, sprite);
        else
            this.SetIncompatibleTint(item, sprite);
    }
}
