namespace Assets._Controllable.BasicEntity
{
    /// <summary>A spawn that attacks with its own skill.</summary>
    public interface IAttackingSpawnControllable : ISpawnControllable, IAttackerControllable
    {
        Skill Skill { get; }
    }
}
