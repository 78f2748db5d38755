using System;

/// <summary>A skill's definition as the data file gives it.</summary>
[Serializable]
public class SkillData
{
    public string skillName;
}
