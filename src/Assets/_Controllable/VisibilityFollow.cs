using UnityEngine;

namespace Assets._Controllable
{
    /// <summary>Shows its object's renderers only while the target renderer is visible.</summary>
    public class VisibilityFollow : MonoBehaviour
    {
        public Renderer target;

        private void LateUpdate()
        {
            foreach (Renderer own in GetComponentsInChildren<Renderer>())
            {
                own.isVisible = target != null && target.isVisible;
            }
        }
    }
}
