using System;

/// <summary>A bullet of a skill: its speed (0: at once), hit radius, wait before it is sent.</summary>
[Serializable]
public class BulletData
{
    public float speed;

    public float radius = 0.5f;

    public float sendWaitTime;

    public bool tracking;
}
