using System;

/// <summary>One customization of a skill, with its description in the loaded language.</summary>
[Serializable]
public class CustomizationElement
{
    public string description;

    public string LocalizedDescription;
}
