using System;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>A bullet whose path its skill can change while it flies, telling of its hits and explosion.</summary>
public class TrackingBulletEffect : BulletEffect
{
    /// <summary>Hit radius instead of the bullet's own, when above 0.</summary>
    public float forcedExplosionRange;
    /// <summary>Seconds before it may explode.</summary>
    public float minLifeTime;

    public event Action<IEntityControllable> onHit;

    public event Action<Vector3> onExplode;

    protected override float HitRadius { get { return forcedExplosionRange > 0f ? forcedExplosionRange : base.HitRadius; } }

    protected override bool CanExplode { get { return Age >= minLifeTime; } }

    protected override void OnHit(IEntityControllable entity)
    {
        base.OnHit(entity);
        if (onHit != null)
        {
            onHit(entity);
        }
    }

    protected override void OnExplode(Vector3 position)
    {
        base.OnExplode(position);
        if (onExplode != null)
        {
            onExplode(position);
        }
    }
}
