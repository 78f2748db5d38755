using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
    /// <summary>Where a skill is cast: at an entity, a position, along a line or a curve.</summary>
    public class SkillParams
    {
        public IEntityControllable targetEntity;
        public Vector3 targetPosition;
        public Vector3 startPosition;
        public Vector3 endPosition;
        public Vector3[] points;
    }
}
