namespace Assets._Controllable._EntityPreferences
{
    /// <summary>
    /// What a boost changes: a stat by its value (Attack, Armor, MSpeed, ...), or a state while it
    /// lasts (Stunned, Silenced, Snare, ...); None only marks the entity.
    /// </summary>
    public enum BoostType
    {
        None,
        Snare,
        AbilityPower,
        MSpeed,
        Attack,
        Vampirism,
        Armor,
        MagicResist,
        WorldBane,
        Stunned,
        LifeRegen,
        ManaRegen,
        Silenced,
        Bleeding,
        Disarm,
        Blind,
        Confusion,
        ChanceToBeSeen
    }
}
