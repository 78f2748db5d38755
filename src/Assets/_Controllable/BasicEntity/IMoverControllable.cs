using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    public interface IMoverControllable : IEntityControllable
    {
        float MoveSpeedBaseValue { get; }
        Vector3 MoveTargetPosition { get; set; }
    }
}
