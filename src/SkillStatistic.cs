using System;

/// <summary>A value of a skill's description: a formula of the skill level (lvl), or a word.</summary>
[Serializable]
public class SkillStatistic
{
    public SkillDescriptionStatisticType type;

    public string value;
}
