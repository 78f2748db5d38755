namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The slot an equipment item goes to.</summary>
    public enum EquipmentItemType
    {
        None, Armor, Weapon, Gloves, Belt, Boots, Potion, Bomb
    }
}
