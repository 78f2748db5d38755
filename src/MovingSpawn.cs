using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>A spawn that walks and attacks for its owner (a hero's summoned fighters).</summary>
public class MovingSpawn : Mover, IMovingSpawnControllable
{
    public IEntityControllable SpawnOwner { get; set; }

    public string[] Commands { get; set; }

    public Vector3 LookAtPosition { get; set; }

    protected override void Awake()
    {
        entityType = EType.Spawn;
        base.Awake();
    }
}
