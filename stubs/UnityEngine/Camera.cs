// Stand-in for the Unity engine: Camera (holds its settings; renders nothing).
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default,
        Perspective,
        Orthographic
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public TransparencySortMode transparencySortMode { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public int eventMask { get; set; } = -1;
        public int cullingMask { get; set; } = -1;
        // Unity's camera space looks down -z.
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); }
        }
    }
}
