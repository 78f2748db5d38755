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

    /// <summary>The name of the hero's lobby data (its icon in the lobby).</summary>
    public string lobbyDataPackage;
    /// <summary>Skills after the four, in the slots from 4 on.</summary>
    public string[] passives = new string[0];

    public float life;

    public float mana;

    public float damage;

    public float armor;

    public float magicResistance;

    public float moveSpeed;

    public float attackRange;

    public float attackInterval;

    public float abilityPower;
}
