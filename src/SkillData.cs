using System;
using System.Collections.Generic;

/// <summary>A skill's definition as the data file gives it.</summary>
[Serializable]
public class SkillData
{
    public string skillName;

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
}
