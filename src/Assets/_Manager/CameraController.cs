using UnityEngine;

namespace Assets._Manager
{
    /// <summary>The match camera: the point it turns to (nothing is drawn).</summary>
    public class CameraController : Singleton<CameraController>
    {
        /// <summary>Free: not locked on the local hero.</summary>
        public bool freeCamera;

        public Vector3 Target { get; private set; }

        public void LookAtPoint(Vector3 point)
        {
            Target = point;
        }

        public void SmoothLookAtPoint(Vector3 point)
        {
            Target = point;
        }
    }
}
