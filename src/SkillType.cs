/// <summary>What a skill does; a self-support skill boosts its own hero.</summary>
public enum SkillType
{
    None,
    SelfSupport
}
