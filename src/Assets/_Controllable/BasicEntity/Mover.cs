/*
 * Each frame, after the attacker's own update, picks one goal by priority (joystick direction,
 * then attack target, then follow target, else the stored move target) and steps toward it at the
 * boosted speed, turning to face the step and switching between Run and Idle. The move target
 * starts at the spawn point and is reset on respawn, so a fresh or respawned mover stands still.
 */
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// An attacker that walks: along the joystick direction, after its target until in range, after
    /// the ally it follows, or to its move target; not while stunned, snared or forced.
    /// </summary>
    public class Mover : Attacker, IMoverControllable
    {
        public float moveSpeed = 5f;

        public float MoveSpeedBaseValue { get { return moveSpeed; } }
        /// <summary>
        /// Adds the MSpeed boosts to the base speed and floors at zero: a base of 5 with a boost of
        /// -7 gives 0.
        /// </summary>
        public float MoveSpeed { get { return Mathf.Max(0f, moveSpeed + BoostSum(BoostType.MSpeed)); } }
        public Vector3 MoveTargetPosition { get; set; }
        public IEntityControllable FollowTarget { get; set; }
        public Vector3 DirectionOfJoy { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // Without this the goal would be Vector3.zero and the mover would walk to the origin
            // right after spawning.
            MoveTargetPosition = Position;
        }

        public override void SetInitValues(HeroInitValues values)
        {
            base.SetInitValues(values);
            moveSpeed = values.moveSpeed;
        }

        protected override void Update()
        {
            base.Update();
            if (State == EntityState.Dead || IsStunned || IsForcedToMove || HasBoost(BoostType.Snare))
            {
                return;
            }
            Vector3 goal = MoveTargetPosition;
            if (DirectionOfJoy != Vector3.zero)
            {
                // The goal is MoveSpeed units along the stick; MoveTowards below still caps each
                // step at MoveSpeed * deltaTime, so only the direction matters.
                goal = Position + DirectionOfJoy.normalized * MoveSpeed;
            }
            else if (AttackTarget != null)
            {
                // Inside attack range the goal is its own position, so it stops and stays put
                // while attacking.
                goal = InAttackRange(AttackTarget) ? Position : AttackTarget.Position;
            }
            else if (FollowTarget != null)
            {
                goal = FollowTarget.Position;
            }
            // Keeps the goal at its own height, so it never tilts or climbs toward a goal above or
            // below.
            goal.y = Position.y;
            Vector3 next = Vector3.MoveTowards(Position, goal, MoveSpeed * Time.deltaTime);
            // No step means it has arrived or has zero speed; only a Run state falls back to Idle,
            // and other states are left alone.
            if (next != Position)
            {
                transform.LookAt(next);
                Position = next;
                State = EntityState.Run;
            }
            else if (State == EntityState.Run)
            {
                State = EntityState.Idle;
            }
        }

        internal override void OnRespawn()
        {
            base.OnRespawn();
            MoveTargetPosition = Position;
            FollowTarget = null;
            DirectionOfJoy = Vector3.zero;
        }
    }
}
