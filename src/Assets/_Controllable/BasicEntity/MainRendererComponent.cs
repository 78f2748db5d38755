using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>An entity's model: its main renderer and the parts effects attach to (a weapon).</summary>
    public class MainRendererComponent : MonoBehaviour
    {
        public Renderer mainRenderer;
        public GameObject[] otherImportant = new GameObject[0];
    }
}
