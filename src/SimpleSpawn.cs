using Assets._Controllable.BasicEntity;

/// <summary>A spawn that only stands where it is put (a wall).</summary>
public class SimpleSpawn : Entity, ISpawnControllable
{
    public IEntityControllable SpawnOwner { get; set; }

    protected override void Awake()
    {
        entityType = EType.Spawn;
        base.Awake();
    }
}
