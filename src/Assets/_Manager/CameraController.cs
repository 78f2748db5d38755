using UnityEngine;

namespace Assets._Manager
{
    /// <summary>The match camera: the point it turns to, or the entity it keeps centred on (nothing is drawn).</summary>
    public class CameraController : Singleton<CameraController>
    {
        /// <summary>Free: not locked on the local hero.</summary>
        public bool freeCamera;

        public Vector3 Target { get; private set; }

        public void LookAtPoint(Vector3 point)
        {
            Target = point;
        }

        public bool CharacterCentering { get; set; }

        public Assets._Controllable.BasicEntity.IEntityControllable CenteredEntity { get; private set; }

        public void SetCenteringOnEntity(Assets._Controllable.BasicEntity.IEntityControllable entity, float time)
        {
            CenteredEntity = entity;
            CharacterCentering = true;
        }

        public void SmoothLookAtPoint(Vector3 point)
        {
            Target = point;
        }
    }
}
