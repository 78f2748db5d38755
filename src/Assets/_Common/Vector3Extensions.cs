using UnityEngine;

namespace Assets._Common
{
    public static class Vector3Extensions
    {
        /// <summary>The position on the map's plane.</summary>
        public static Vector2 ToVec2XZ(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        /// <summary>The position on the screen.</summary>
        public static Vector2 ToVec2XY(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }
}
