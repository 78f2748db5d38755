/*
 * Gives entities an auto-attack that runs from Update. Each frame it drops a target that is no
 * longer targetable and, when it has none, picks the nearest targetable enemy within aggroRange.
 * It strikes once attackInterval has passed, provided the target is in reach. Target changes go
 * through the AttackTarget setter, which raises onAttackTargetChanged only when the value actually
 * changes. Attack raises the start and release events back to back, then deals damage unless the
 * attacker is blind.
 */
using System;
using Assets._Controllable._EntityPreferences;
using QTree;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    public delegate void NewAttackTargetEvent(IAttackerControllable attacker, IEntityControllable target);

    /// <summary>
    /// An entity that attacks its target once per attack interval while it is in range; with an
    /// aggro range it takes the nearest enemy in it when it has no target.
    /// </summary>
    public class Attacker : Entity, IAttackerControllable
    {
        /// <summary>
        /// These defaults hold until SetInitValues copies the hero's values; an aggroRange of 0
        /// turns target search off.
        /// </summary>
        public float damage = 10f;
        public float attackRange = 2f;
        public float attackInterval = 1f;
        public float aggroRange;

        private IEntityControllable _attackTarget;
        private float _nextAttackTime;

        public event NewAttackTargetEvent onAttackTargetChanged;

        public event Action<IAttackerControllable, IEntityControllable> OnAutoAttackStart;

        public event Action<IAttackerControllable, IEntityControllable> OnAutoAttackRelease;

        public float DamageBase { get { return damage; } }
        /// <summary>
        /// Damage adds the sum of the Attack boosts to the base damage.
        /// </summary>
        public float Damage { get { return damage + BoostSum(BoostType.Attack); } }
        public float AttackInterval { get { return attackInterval; } }
        public bool IsBlind { get { return HasBoost(BoostType.Blind); } }

        public IEntityControllable AttackTarget
        {
            get { return _attackTarget; }
            set
            {
                if (_attackTarget != value)
                {
                    _attackTarget = value;
                    if (onAttackTargetChanged != null)
                    {
                        onAttackTargetChanged(this, value);
                    }
                }
            }
        }

        public override void SetInitValues(HeroInitValues values)
        {
            base.SetInitValues(values);
            damage = values.damage;
            attackRange = values.attackRange;
            attackInterval = values.attackInterval;
        }

        public bool InAttackRange(IEntityControllable target)
        {
            // The target's radius widens the reach: with attackRange 2 and a target radius of 0.5,
            // HasInRange is asked about 2.5.
            return HasInRange(target, attackRange + target.Radius);
        }

        protected override void Update()
        {
            base.Update();
            if (State == EntityState.Dead)
            {
                return;
            }
            // An untargetable target is dropped first, so the aggro search below can replace it in
            // the same frame.
            if (_attackTarget != null && !_attackTarget.IsTargetable)
            {
                AttackTarget = null;
            }
            if (_attackTarget == null && aggroRange > 0f)
            {
                AttackTarget = FindEnemy(aggroRange);
            }
            // Having no target, or one out of reach, ends the attack state but keeps the target,
            // so attacks resume once it comes back in range.
            if (_attackTarget == null || !InAttackRange(_attackTarget))
            {
                if (State == EntityState.Attack)
                {
                    State = EntityState.Idle;
                }
                return;
            }
            // Stun, forced movement or a Disarm boost skip the swing without pushing the timer
            // back, so the next swing can follow as soon as they end.
            if (Time.time < _nextAttackTime || IsStunned || IsForcedToMove || HasBoost(BoostType.Disarm))
            {
                return;
            }
            // The next swing is timed from now: with an interval of 1 at time 10.2, the next swing
            // is allowed at 11.2.
            _nextAttackTime = Time.time + attackInterval;
            transform.LookAt(_attackTarget.Position);
            State = EntityState.Attack;
            Attack(_attackTarget);
        }

        protected virtual void Attack(IEntityControllable target)
        {
            if (OnAutoAttackStart != null)
            {
                OnAutoAttackStart(this, target);
            }
            if (OnAutoAttackRelease != null)
            {
                OnAutoAttackRelease(this, target);
            }
            // A blind attacker still raises both events but deals no damage.
            if (!IsBlind)
            {
                target.Controller.HandleHit(Damage, this, null, true);
            }
        }

        private IEntityControllable FindEnemy(float range)
        {
            Entity nearest = null;
            float nearestSqr = float.MaxValue;
            // Squared distances are compared, so no square root is needed. Allies, untargetable
            // entities and the attacker itself (same team) are never picked, and an empty search
            // returns null.
            foreach (Entity entity in QuadTreeFinder.FindCircle(QuadTreePosition, range))
            {
                float sqr = (entity.QuadTreePosition - QuadTreePosition).sqrMagnitude;
                if (entity.IsTargetable && entity.EntityTeam != EntityTeam && sqr < nearestSqr)
                {
                    nearest = entity;
                    nearestSqr = sqr;
                }
            }
            return nearest;
        }

        internal override void OnRespawn()
        {
            base.OnRespawn();
            // The target is cleared on respawn, which raises onAttackTargetChanged if a target was
            // set.
            AttackTarget = null;
        }
    }
}
