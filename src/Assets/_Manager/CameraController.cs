using UnityEngine;

namespace Assets._Manager
{
    /// <summary>The match camera: the point it turns to (nothing is drawn).</summary>
    public class CameraController : Singleton<CameraController>
    {
        public Vector3 LookAtPoint { get; private set; }

        public void SmoothLookAtPoint(Vector3 point)
        {
            LookAtPoint = point;
        }
    }
}
