namespace Assets._Effects.Skills.ScriptableSkills
{
    /// <summary>A skill that tells the damage it would deal now.</summary>
    public interface IMakesDamage
    {
        float Damage { get; }
    }
}
