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
}
