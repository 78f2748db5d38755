/*
 * Moves a skill's bullet frame by frame along its waypoints and reports each hit and the final
 * explosion to the skill. The bullet waits sendWaitTime from Awake, then spends this frame's
 * distance on as many waypoints as it reaches; with a target, the last waypoint follows the
 * target's position. After moving it tests a circle around its x,z position, hitting each entity
 * id once, and explodes when past the last waypoint. Subclasses can change the hit radius, allow
 * or delay the explosion and replace the hit and explosion handling.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

/// <summary>
/// A bullet of a skill: after its wait it flies through its waypoints at its speed (at once when
/// 0), hitting once each entity it passes within its radius (only its target when it has one,
/// following it), and explodes at the last waypoint.
/// </summary>
public class BulletEffect : MonoBehaviour
{
    public class Waypoint
    {
        public Vector3 position;
    }

    public Waypoint[] waypoints = new Waypoint[0];
    public float speed;
    public float radius;
    public float sendWaitTime;
    public IAttackerControllable owner;
    public Skill skill;
    public IEntityControllable target;

    /// <summary>
    /// Ids already hit; Add returns false for a repeat, so no entity is hit twice.
    /// </summary>
    private readonly HashSet<int> _hit = new HashSet<int>();
    /// <summary>
    /// Index of the waypoint the bullet is heading to.
    /// </summary>
    private int _next;
    private float _startTime;

    public bool IsExploded { get; private set; }

    protected float Age { get { return Time.time - _startTime; } }

    protected virtual float HitRadius { get { return radius; } }

    protected virtual bool CanExplode { get { return true; } }

    private void Awake()
    {
        // sendWaitTime is counted from here, when the object is created.
        _startTime = Time.time;
    }

    public void DefineWaypoints(Vector3[] points)
    {
        waypoints = points.Select(p => new Waypoint { position = p }).ToArray();
        // The bullet starts on the first point and heads for the second.
        transform.position = points[0];
        _next = 1;
    }

    private void Update()
    {
        if (IsExploded || Age < sendWaitTime)
        {
            return;
        }
        if (target != null)
        {
            // The last waypoint is moved to the target every frame, so the bullet chases it.
            waypoints[waypoints.Length - 1].position = target.Position;
        }
        // Speed 0 gives an unlimited step, so all remaining waypoints are reached in one frame.
        float step = speed > 0f ? speed * Time.deltaTime : float.MaxValue;
        while (_next < waypoints.Length && step > 0f)
        {
            Vector3 to = waypoints[_next].position;
            float distance = (to - transform.position).magnitude;
            transform.position = Vector3.MoveTowards(transform.position, to, step);
            // Step 3 with the next point 2 away: the bullet reaches it, step becomes 1 and it goes
            // on; with the next 4 away it moves 1, step becomes -3 and the loop stops short of it.
            step -= distance;
            // When step equals the distance exactly, step is 0, the waypoint counts as reached,
            // and the loop ends.
            if (step >= 0f)
            {
                _next++;
            }
        }
        foreach (Entity entity in QuadTreeFinder.FindCircle(new Vector2(transform.position.x, transform.position.z), HitRadius))
        {
            if (entity.IsTargetable && (target == null || entity == target as Entity) && _hit.Add(entity.Id))
            {
                OnHit(entity);
            }
        }
        // Checked after the hit test, so entities at the last point are hit before the explosion.
        if (_next >= waypoints.Length && CanExplode)
        {
            ForceExplode();
        }
    }

    protected virtual void OnHit(IEntityControllable entity)
    {
        if (skill != null)
        {
            skill.BulletHit(this, entity);
        }
    }

    public void ForceExplode()
    {
        // Guards against a second explosion; IsExploded also stops Update until Destroy removes
        // the object.
        if (IsExploded)
        {
            return;
        }
        IsExploded = true;
        OnExplode(transform.position);
        Destroy(gameObject);
    }

    protected virtual void OnExplode(Vector3 position)
    {
        if (skill != null)
        {
            skill.BulletExplode(position);
        }
    }
}
