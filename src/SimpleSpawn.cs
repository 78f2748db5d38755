using Assets._Controllable.BasicEntity;

/// <summary>A spawn that only stands where it is put (a wall).</summary>
public class SimpleSpawn : Entity, ISpawnControllable
{
    public IEntityControllable SpawnOwner { get; set; }

    /// <summary>The script commands of the skill that put it on the map.</summary>
    public string[] Commands { get; set; }

    public UnityEngine.Vector3 LookAtPosition { get; set; }

    protected override void Awake()
    {
        entityType = EType.Spawn;
        base.Awake();
    }
}
