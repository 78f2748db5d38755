namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The item proficiency a hero needs to use an item.</summary>
    public enum EquipmentItemProficiencyTier
    {
        Tier0, Tier1, Tier2, Tier3
    }
}
