// Stand-in for the Unity engine: Material and Shader. A material holds the properties set on it
// (HasProperty is true for a property that has been set); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the given name, even for a name no shader has;
        /// Unity returns null when no shader is found.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        /// <summary>
        /// The value is dropped in this stub; Unity stores it as a global shader property.
        /// </summary>
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 value)
        {
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }

        public bool HasProperty(string propertyName) => _properties.ContainsKey(propertyName);

        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => _properties[propertyName] = value;
        public void SetVector(string propertyName, Vector4 value) => _properties[propertyName] = value;

        public Color GetColor(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white;
        }

        public Texture GetTexture(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) ? v as Texture : null;
        }
    }
}
