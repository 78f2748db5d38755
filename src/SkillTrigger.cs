using System;
using System.Linq;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

public enum SkillTriggerType
{
    Area
}

/// <summary>
/// An area of a skill: every interval seconds it tells of each entity within radius of its point,
/// and after lifeTime seconds its object goes.
/// </summary>
public class SkillTrigger : MonoBehaviour
{
    private Vector2 _center;
    private float _interval;
    private float _radius;
    private float _endTime;
    private float _nextTime;

    public event Action<Entity, SkillTrigger> onEntityTrigger;

    public void Initialize(SkillTriggerType type, Vector2[] points, float interval, float radius, float lifeTime)
    {
        _center = points[0];
        _interval = interval;
        _radius = radius;
        _nextTime = Time.time;
        _endTime = Time.time + lifeTime;
    }

    private void Update()
    {
        if (Time.time >= _endTime)
        {
            Destroy(gameObject);
            return;
        }
        if (Time.time < _nextTime)
        {
            return;
        }
        _nextTime = Time.time + _interval;
        foreach (Entity entity in QuadTreeFinder.FindCircle(_center, _radius).ToList())
        {
            if (onEntityTrigger != null)
            {
                onEntityTrigger(entity, this);
            }
        }
    }
}
