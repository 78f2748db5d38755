namespace _GUI._Daikon.HUD.Item
{
    /// <summary>What a skill button holds: a skill of the hero or an item.</summary>
    public enum SkillHUDItemType
    {
        Skill,
        Item
    }
}
