using UnityEngine;

/// <summary>The height of the map's ground: the map is flat at height 0.</summary>
public static class HeightMap
{
    public static float GetHeight(float x, float z)
    {
        return 0f;
    }

    public static float GetHeight(Vector3 position)
    {
        return GetHeight(position.x, position.z);
    }

    public static Vector3 CalcPositionWithHeight(Vector3 position)
    {
        return new Vector3(position.x, GetHeight(position), position.z);
    }
}
