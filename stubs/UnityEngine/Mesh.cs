// Stand-in for the Unity engine: Mesh, MeshFilter and the renderers (hold their values, draw nothing).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void RecalculateBounds()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }

        // Nothing is drawn; the host may say whether a camera would see it.
        public bool isVisible { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null)
            {
                mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
                mesh.uv = (Vector2[])sharedMesh.uv.Clone();
                mesh.triangles = (int[])sharedMesh.triangles.Clone();
            }
        }
    }
}
