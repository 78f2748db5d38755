using Assets._Common;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>A minion: walks its lane's waypoints one after another, fighting the enemies on its way.</summary>
public class Minion : Mover
{
    public int MinionLane;
    public Vector3[] waypoints = new Vector3[0];

    public int CurrentWaypoint { get; set; }

    protected override void Awake()
    {
        entityType = EType.Minion;
        base.Awake();
    }

    protected override void Update()
    {
        while (CurrentWaypoint < waypoints.Length && (waypoints[CurrentWaypoint] - Position).ToVec2XZ().magnitude <= radius)
        {
            CurrentWaypoint++;
        }
        if (CurrentWaypoint < waypoints.Length)
        {
            MoveTargetPosition = waypoints[CurrentWaypoint];
        }
        base.Update();
    }
}
