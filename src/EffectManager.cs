using System;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Makes the effects of the skills: named effects (a holder with a renderer, a lifetime and, when
/// the name is a component's, that component), stack marks over entities, and bullets.
/// </summary>
public class EffectManager : Singleton<EffectManager>
{
    public Transform trans { get { return transform; } }

    /// <summary>A negative liveTime keeps the effect until something ends it.</summary>
    public static T CreateFxEffect<T>(string fx, Transform parent, Vector3 position, Quaternion rotation, float liveTime = -1f) where T : Component
    {
        var go = new GameObject(fx);
        go.transform.parent = parent;
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find(fx));
        go.AddComponent<Autodestroy>().liveTime = liveTime;
        Type own = Type.GetType(fx);
        if (own != null && typeof(Component).IsAssignableFrom(own))
        {
            go.AddComponent(own);
        }
        return go.GetComponent<T>();
    }

    /// <summary>A mark over the target for as long as it holds the boost of that name.</summary>
    public static void CreateStack(string stack, string boostName, IEntityControllable target, bool refresh = false)
    {
        Transform mark = CreateFxEffect<Transform>(stack, instance.trans, target.Position, Quaternion.identity);
        mark.gameObject.AddComponent<PositionFollow>().target = target.Trans;
        EntityBoost boost = target.LocalEntity.GetBoost(boostName);
        mark.GetComponent<Autodestroy>().liveTime = boost == null ? 0f : boost.EndTime - Time.time;
    }

    /// <summary>A bullet of the skill at position, sent after waitTime; the caller gives its path.</summary>
    public static BulletEffect ShotBullet(BulletData bullet, Vector3 position, IAttackerControllable owner, float waitTime, Skill skill)
    {
        var go = new GameObject(skill.SkillName + " bullet");
        go.transform.parent = instance.trans;
        BulletEffect effect = bullet.tracking ? go.AddComponent<TrackingBulletEffect>() : go.AddComponent<BulletEffect>();
        effect.speed = bullet.speed;
        effect.radius = bullet.radius;
        effect.sendWaitTime = waitTime;
        effect.owner = owner;
        effect.skill = skill;
        effect.DefineWaypoints(new[] { position });
        return effect;
    }
}
