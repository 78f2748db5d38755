using System;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;

/// <summary>A hero's definition as the data file gives it.</summary>
[Serializable]
public class HeroInitValues
{
    public string entityName;

    public bool isUsedInGame;

    /// <summary>The roles of the hero, which decide the item weights it can wear.</summary>
    public HeroStyle style;

    /// <summary>The highest tier of items (other than armor and weapons) the hero can use.</summary>
    public EquipmentItemProficiencyTier equipmentProficiencyTier;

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
