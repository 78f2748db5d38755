/*
 * Each frame the controller drops expired boosts first; then, for a living entity, it advances a
 * slide, enforces a bind, applies regeneration and kills the entity once its life is gone. Hits,
 * heals and direct life settings only change Entity.LostLife, capped at MaxLife, and each of them
 * ends in Die when life reaches zero. _lastHits records when each attacker last hit, and Die turns
 * recent hero hits into assists before clearing it. Respawn undoes death: it clears boosts and
 * forced moves, restores life and sets the state back to Idle before raising OnRespawn.
 */
using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// Applies to its entity what happens to it: hits (mitigated, killing at zero life) and heals
    /// (told to the listeners before the life changes), boosts for their time, regeneration, forced
    /// moves (slide, bind, knock-up) and respawn.
    /// </summary>
    public class EntityController
    {
        /// <summary>Heroes that hit a victim this many seconds before its death assist the kill.</summary>
        private const float AssistTime = 10f;

        /// <summary>
        /// The time of each attacker's latest hit, one entry per attacker, cleared on every death.
        /// </summary>
        private readonly Dictionary<IAttackerControllable, float> _lastHits = new Dictionary<IAttackerControllable, float>();
        private bool _sliding;
        private Vector3 _slideFrom;
        private Vector3 _slideTo;
        private float _slideStart;
        private float _slideEnd;
        /// <summary>
        /// _slideEnd, _flyEnd and _bindEnd are absolute times taken from Time.time; Respawn resets
        /// them to 0, which means none is active.
        /// </summary>
        private float _flyEnd;
        private Vector3 _bindCenter;
        private float _bindRadius;
        private float _bindPull;
        private float _bindEnd;

        public EntityController(Entity entity)
        {
            Entity = entity;
        }

        public event Action<float, IAttackerControllable, Skill> onHandleHit;

        public event Action<float, IAttackerControllable, Skill> onHandleSupport;

        public event Action<EntityBoost> onBoostRecieve;

        public event Action<EntityBoost> onBoostRemove;

        public Entity Entity { get; private set; }

        /// <summary>
        /// Every controller asks the same NetworkManager flag, so the answer is the same for all
        /// entities.
        /// </summary>
        public bool IsEntityMaster { get { return NetworkManager.IsGameMaster; } }

        /// <summary>The local player commands this entity (its hero).</summary>
        public bool IsLocalInput { get { return ReferenceEquals(Assets._Manager.PlayerManager.instance.LocalHero, Entity); } }

        /// <summary>
        /// True while a slide or a knock-up is still timed to last; a bind does not count.
        /// </summary>
        public bool IsForcedToMove { get { return Time.time < _slideEnd || Time.time < _flyEnd; } }

        public virtual void Update()
        {
            // Expired boosts are removed before the death check, so this also happens while the
            // entity is dead.
            Entity.RemoveBoosts(true);
            if (Entity.State == EntityState.Dead)
            {
                return;
            }
            if (_sliding)
            {
                // A zero or negative duration snaps straight to the destination (t = 1). For
                // example, a slide from 0 to 10 over 2 s is at t = 0.25, position 2.5, after 0.5
                // s.
                float t = _slideEnd > _slideStart ? (Time.time - _slideStart) / (_slideEnd - _slideStart) : 1f;
                Entity.Position = Vector3.Lerp(_slideFrom, _slideTo, t);
                // Lerp clamps t, so the final frame lands exactly on _slideTo before _sliding
                // turns off.
                _sliding = t < 1f;
            }
            if (Time.time < _bindEnd)
            {
                Vector3 offset = Entity.Position - _bindCenter;
                // The bind is measured on the ground plane, and the entity keeps its own height.
                offset.y = 0f;
                if (offset.magnitude > _bindRadius)
                {
                    Vector3 edge = _bindCenter + offset.normalized * _bindRadius;
                    edge.y = Entity.Position.y;
                    // For example, with the center at the origin, radius 3 and the entity 5 away,
                    // the edge is 3 away; with pull 4 and deltaTime 0.5 the entity moves 2 units
                    // and reaches the edge.
                    Entity.Position = _bindPull > 0f ? Vector3.MoveTowards(Entity.Position, edge, _bindPull * Time.deltaTime) : edge;
                }
            }
            float regen = Entity.lifeRegen + Entity.BoostSum(BoostType.LifeRegen);
            // The clamp keeps LostLife within 0..MaxLife; a negative regeneration sum drains life
            // and can kill the entity here, with no killer.
            Entity.LostLife = Mathf.Clamp(Entity.LostLife - regen * Time.deltaTime, 0f, Entity.MaxLife);
            if (Entity.Life <= 0f)
            {
                Die(null);
            }
        }

        public void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool isAutoAttack = false)
        {
            if (Entity.State == EntityState.Dead)
            {
                return;
            }
            // Listeners receive the mitigated amount before LostLife changes, so they can still
            // read the life before the hit.
            float hit = Entity.CalculateHit(dmg, attacker, skill);
            if (onHandleHit != null)
            {
                onHandleHit(hit, attacker, skill);
            }
            // Capped at MaxLife, so Life bottoms out at zero.
            Entity.LostLife = Mathf.Min(Entity.MaxLife, Entity.LostLife + hit);
            if (attacker != null)
            {
                // Recorded before the death check, so the killer is in _lastHits as well; Die
                // leaves it out of the assists.
                _lastHits[attacker] = Time.time;
                Entity vampire = attacker.LocalEntity;
                // Only auto-attacks heal through Vampirism: the attacker heals the hit times its
                // summed Vampirism values. For example, 40 damage with 0.25 heals 10.
                if (isAutoAttack && vampire != null && vampire.HasBoost(BoostType.Vampirism))
                {
                    vampire.Controller.HandleSupport(hit * vampire.BoostSum(BoostType.Vampirism), attacker, null);
                }
            }
            if (Entity.Life <= 0f)
            {
                Die(attacker);
            }
        }

        /// <summary>Heals by amount; a negative amount takes life.</summary>
        public void HandleSupport(float amount, IAttackerControllable supporter, Skill skill)
        {
            if (Entity.State == EntityState.Dead)
            {
                return;
            }
            if (onHandleSupport != null)
            {
                onHandleSupport(amount, supporter, skill);
            }
            // A negative amount raises LostLife up to MaxLife; healing never brings LostLife below
            // 0.
            Entity.LostLife = Mathf.Clamp(Entity.LostLife - amount, 0f, Entity.MaxLife);
            if (Entity.Life <= 0f)
            {
                Die(supporter);
            }
        }

        public void HandleEntityBoost(EntityBoost boost)
        {
            // A boost sent to a dead entity is dropped, and no listener is told.
            if (Entity.State != EntityState.Dead)
            {
                Entity.AddBoost(boost);
                if (onBoostRecieve != null)
                {
                    onBoostRecieve(boost);
                }
            }
        }

        public void HandleRemoveEntityBoost(EntityBoost boost)
        {
            Entity.RemoveBoost(boost);
        }

        internal void OnBoostRemoved(EntityBoost boost)
        {
            if (onBoostRemove != null)
            {
                onBoostRemove(boost);
            }
        }

        public void SetLostEntityLife(float lostLife)
        {
            // Capped at MaxLife, so a value of MaxLife or more kills the entity at once, with no
            // killer.
            Entity.LostLife = Mathf.Min(lostLife, Entity.MaxLife);
            if (Entity.Life <= 0f)
            {
                Die(null);
            }
        }

        /// <summary>Moves the entity to dest in time seconds, whatever it was doing.</summary>
        public void SlideToPosition(Vector3 dest, float time)
        {
            _slideFrom = Entity.Position;
            _slideTo = dest;
            _slideStart = Time.time;
            _slideEnd = Time.time + time;
            _sliding = true;
            if (Entity is IMoverControllable)
            {
                ((IMoverControllable)Entity).MoveTargetPosition = dest;
            }
        }

        /// <summary>
        /// Keeps the entity within radius of center for duration seconds, pulling it back at pull
        /// units a second (at once if pull is 0).
        /// </summary>
        public void BindToPos(Vector3 center, float radius, float pull, float duration)
        {
            _bindCenter = center;
            _bindRadius = radius;
            _bindPull = pull;
            // A new bind replaces the center, radius and pull immediately but never shortens the
            // time left. For example, with 3 s left, a new 1 s bind keeps the 3 s around the new
            // center.
            _bindEnd = Mathf.Max(_bindEnd, Time.time + duration);
        }

        /// <summary>Knocks the entity up: it can't move or act for time seconds.</summary>
        public void FlyOverGround(float height, float time)
        {
            // Only the end time is stored; a new knock-up replaces it even when it ends sooner.
            _flyEnd = Time.time + time;
        }

        public void Respawn(Vector3 position)
        {
            // Every boost is removed and reported through OnBoostRemoved.
            Entity.RemoveBoosts(false);
            Entity.LostLife = 0f;
            Entity.Position = position;
            _sliding = false;
            _slideEnd = _flyEnd = _bindEnd = 0f;
            // Set through the property, so onStateChanged fires Dead to Idle before onRespawn.
            Entity.State = EntityState.Idle;
            Entity.OnRespawn();
        }

        private void Die(IAttackerControllable killer)
        {
            Entity.LostLife = Entity.MaxLife;
            // Boosts are removed while the state is still the previous one, and only then does it
            // become Dead.
            Entity.RemoveBoosts(false);
            Entity.State = EntityState.Dead;
            var assisters = new List<IHeroControllable>();
            foreach (KeyValuePair<IAttackerControllable, float> hit in _lastHits)
            {
                // An assist is another hero whose last hit is less than 10 s old. For example, for
                // a death at t = 30, a hit at 21 counts, but hits at 20 or 19 do not.
                if (hit.Key != killer && hit.Key is IHeroControllable && hit.Value > Time.time - AssistTime)
                {
                    assisters.Add((IHeroControllable)hit.Key);
                }
            }
            // Cleared before the death events, so a respawned entity starts with no remembered
            // attackers.
            _lastHits.Clear();
            Entity.OnDeath();
            // The manager is told after the entity's own onDeath listeners have run.
            Singleton<EntityManager>.instance.NotifyDeath(Entity, killer, assisters);
        }
    }
}
