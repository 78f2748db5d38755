using System;

/// <summary>A hero's definition as the data file gives it.</summary>
[Serializable]
public class HeroInitValues
{
    public string entityName;

    public bool isUsedInGame;

    public string skill1;

    public string skill2;

    public string skill3;

    public string skill4;

    public string LocalizedEntityName;

    public string LocalizedDescription;
}
