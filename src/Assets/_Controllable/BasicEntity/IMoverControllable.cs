/*
 * Declares what an entity that walks adds: its base and boosted speeds, and the point it walks
 * toward.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    public interface IMoverControllable : IEntityControllable
    {
        float MoveSpeedBaseValue { get; }
        float MoveSpeed { get; }
        Vector3 MoveTargetPosition { get; set; }
    }
}
