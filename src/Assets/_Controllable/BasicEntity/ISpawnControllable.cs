namespace Assets._Controllable.BasicEntity
{
    /// <summary>An entity a skill puts on the map for its owner.</summary>
    public interface ISpawnControllable : IEntityControllable
    {
        IEntityControllable SpawnOwner { get; set; }

        string[] Commands { get; set; }
    }
}
