using UnityEngine;

namespace Assets._Controllable
{
    /// <summary>Keeps its object at the target's position.</summary>
    public class PositionFollow : MonoBehaviour
    {
        public Transform target;

        private void LateUpdate()
        {
            if (target != null)
            {
                transform.position = target.position;
            }
        }
    }
}
