using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Inventory.New;
using Assets._Shop;
using UnityEngine;

/// <summary>A skill's definition as the data file gives it; one with a price is an item a hero can hold.</summary>
[Serializable]
public class SkillData : IBaseItem
{
    private Texture2D _icon;

    public string skillName;

    public SkillType type;

    public ShopCategory category;

    public ItemTier itemTier;

    public string LocalizedSkillName;

    public string LocalizedDescription;

    public List<CustomizationElement> customization = new List<CustomizationElement>();
    public Skill.TargetType targetType;

    public int maxLevel = 4;

    public float cooldown;

    public float manaCost;

    public float range;

    public float explosionRange;

    public float secondaryRange;

    public float workTime;

    /// <summary>Seconds between the activations of a passive skill that acts by itself.</summary>
    public float period;

    /// <summary>What the skill costs as an item bought at a vendor (0: not sold).</summary>
    public int price;

    public SkillStatistic[] statistics = new SkillStatistic[0];

    public string[] commands = new string[0];

    public BulletData[] bullets = new BulletData[0];

    public string[] fx = new string[0];

    public string[] stacks = new string[0];

    public string[] spawns = new string[0];

    public Id Id { get { return new Id(skillName); } }

    public ShopCategory Category { get { return category; } }

    public ItemTier ItemTier { get { return itemTier; } }

    public Texture2D Icon { get { return _icon ?? (_icon = new Texture2D(64, 64, TextureFormat.RGB24, false) { name = skillName }); } }
}
