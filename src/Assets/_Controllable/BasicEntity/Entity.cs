/*
 * Holds an entity's stats, boosts and state, and registers it with the EntityManager in Awake to
 * get its Id before its controller is created and then advanced each Update. Armor and magic
 * resistance are base values plus the summed val of boosts of that type. Life is derived as
 * MaxLife minus LostLife, so hits and heals only ever change LostLife. All boosts live in one
 * private list: AddBoost caps stacks of copies, and removals go through one predicate path that
 * tells the controller about each boost removed. State changes, deaths, respawns and level-ups
 * reach listeners through events or the level-up delegate.
 */
using System;
using System.Collections.Generic;
using Assets._Client;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// An entity of the match: its life, armor and resistance, the boosts it holds and its state.
    /// Its controller applies the hits, heals, boosts and forced moves it receives.
    /// </summary>
    public class Entity : MonoBehaviour, IEntityControllable
    {
        /// <summary>The colours of the teams' names over their heroes.</summary>
        public static Color eastColor = new Color(1f, 0.25f, 0.2f);
        public static Color westColor = new Color(0.2f, 0.5f, 1f);

        public string entityName;
        public EType entityType;
        public Team team;
        public float maxLife = 100f;
        public float lifeRegen;
        public float armor;
        public float magicResistance;
        public float radius = 0.5f;
        public bool isTargetable = true;
        /// <summary>Seconds a dead entity other than a hero stays before it is removed.</summary>
        public float deadHidingStart = 2f;
        public Vector3 SpawnPoint;

        /// <summary>
        /// Every boost held, in the order it was added; the public getters hand out new filtered
        /// lists or copies, not this list.
        /// </summary>
        private readonly List<EntityBoost> _boosts = new List<EntityBoost>();
        private EntityState _state;
        /// <summary>
        /// A multicast delegate rather than an event: it changes only through AddOnLevelUpDelegate
        /// and RemoveOnLevelUpDelegate and is raised by OnLevelUp.
        /// </summary>
        private Action<IEntityControllable> _onLevelUp;

        public event Action<EntityState, EntityState, IEntityControllable> onStateChanged;

        public event Action<IEntityControllable> onDeath;

        public event Action<IEntityControllable> onRespawn;

        public int Id { get; private set; }
        /// <summary>
        /// Controller is assigned in Awake, so an entity counts as inited from its Awake onward.
        /// </summary>
        public bool Inited { get { return Controller != null; } }
        public Texture2D Icon { get; set; }
        public virtual int Lvl { get { return 0; } }
        public virtual float ExpProgress { get { return 0f; } }
        public EntityController Controller { get; private set; }
        public string EntityName { get { return entityName; } }
        public Team EntityTeam { get { return team; } }
        public EType EntityType { get { return entityType; } }
        public bool IsMover { get { return this is IMoverControllable; } }
        public bool IsBuilding { get { return entityType == EType.Tower; } }
        public bool IsHero { get { return entityType == EType.Hero; } }
        public Quaternion Rotation { get { return transform.rotation; } }
        public Transform Trans { get { return transform; } }
        public float Radius { get { return radius; } }
        public float LostLife { get; set; }
        /// <summary>
        /// For example, maxLife 100 with LostLife 30 gives 70; changing maxLife keeps the same
        /// amount lost.
        /// </summary>
        public float Life { get { return MaxLife - LostLife; } }
        public float MaxLife { get { return maxLife; } }
        public float MaxBaseLife { get { return maxLife; } }
        public float ArmorBase { get { return armor; } }
        /// <summary>
        /// For example, armor 20 with Armor boosts of 5 and -10 gives 15.
        /// </summary>
        public float Armor { get { return armor + BoostSum(BoostType.Armor); } }
        public float MagicResistanceBase { get { return magicResistance; } }
        public float MagicResistance { get { return magicResistance + BoostSum(BoostType.MagicResist); } }
        public MainRendererComponent MainRendererComponent { get { return GetComponentInChildren<MainRendererComponent>(); } }
        public Renderer MainRenderer { get { return MainRendererComponent != null ? MainRendererComponent.mainRenderer : null; } }
        public List<EntityBoost> NonEffectBoosts { get { return GetBoosts(BoostType.None); } }
        public List<EntityBoost> ArmorBoosts { get { return GetBoosts(BoostType.Armor); } }
        public List<EntityBoost> Boosts { get { return new List<EntityBoost>(_boosts); } }
        public Vector2 QuadTreePosition { get; private set; }
        public Entity LocalEntity { get { return this; } }
        public IEntityControllable IEntity { get { return this; } }
        public bool IsManualRespawning { get; set; }
        public bool IsStunned { get { return HasBoost(BoostType.Stunned); } }
        public bool IsSilenced { get { return HasBoost(BoostType.Silenced); } }
        public bool IsNegativeSilenced { get { return _boosts.Exists(b => b.type == BoostType.Silenced && !b.isPositive); } }
        public bool IsWorldBaned { get { return HasBoost(BoostType.WorldBane); } }
        /// <summary>
        /// Reads the controller, so it must not be used before Awake has run.
        /// </summary>
        public bool IsForcedToMove { get { return Controller.IsForcedToMove; } }
        public bool IsCastingBlockedByBoostsOrDeath { get { return _state == EntityState.Dead || IsStunned || IsSilenced; } }

        public EntityState State
        {
            get { return _state; }
            set
            {
                EntityState before = _state;
                _state = value;
                // Only real changes are raised: setting the same state again notifies nobody.
                if (before != value && onStateChanged != null)
                {
                    onStateChanged(before, value, this);
                }
            }
        }

        /// <summary>A dead or banished entity can't be targeted.</summary>
        public bool IsTargetable
        {
            get { return isTargetable && _state != EntityState.Dead && !IsWorldBaned; }
            // The setter only changes the flag; death and WorldBane still make the entity
            // untargetable.
            set { isTargetable = value; }
        }

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 FixedPosition
        {
            get { return Position; }
            set { Position = value; }
        }

        /// <summary>An inactive entity is out of the match (its object inactive) until it is used again.</summary>
        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        protected virtual void Awake()
        {
            // Registering first sets Id before the controller and the subclasses' Awake code use
            // it; Hero seeds its random generator from it.
            Id = Singleton<EntityManager>.instance.Register(this);
            Controller = CreateController();
            // Sets QuadTreePosition right away, so it is valid before the first LateUpdate.
            UpdateQTree(true);
        }

        protected virtual EntityController CreateController()
        {
            return new EntityController(this);
        }

        protected virtual void Update()
        {
            Controller.Update();
        }

        /// <summary>The tree holds the entity where it is once it has moved in the frame.</summary>
        private void LateUpdate()
        {
            UpdateQTree(false);
        }

        public virtual void SetInitValues(HeroInitValues values)
        {
            entityName = values.entityName;
            maxLife = values.life;
            armor = values.armor;
            magicResistance = values.magicResistance;
        }

        public void AddOnLevelUpDelegate(Action<IEntityControllable> onLevelUp)
        {
            _onLevelUp += onLevelUp;
        }

        public void RemoveOnLevelUpDelegate(Action<IEntityControllable> onLevelUp)
        {
            _onLevelUp -= onLevelUp;
        }

        protected void OnLevelUp()
        {
            if (_onLevelUp != null)
            {
                _onLevelUp(this);
            }
        }

        public void UpdateQTree(bool force)
        {
            // Projects the position onto the ground plane (x, z), so tree positions ignore height.
            QuadTreePosition = Position.ToVec2XZ();
        }

        public bool HasInRange(IEntityControllable other, float range)
        {
            // Compares squared distances on the ground plane, so height is ignored and no square
            // root is taken, and the boundary counts as in range. For example, an offset of 3 and
            // 4 gives 25 <= 5*5 for range 5.
            return (other.Position.ToVec2XZ() - Position.ToVec2XZ()).sqrMagnitude <= range * range;
        }

        /// <summary>
        /// The life a hit takes: skills are resisted by magic resistance, attacks by armor; 100
        /// points halve a hit.
        /// </summary>
        public float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill)
        {
            // A non-null skill is resisted by magic resistance; a call with no skill is resisted
            // by armor.
            float resistance = skill != null ? MagicResistance : Armor;
            // Negative resistance counts as 0, so a hit is never amplified. For example, 60 damage
            // against 50 armor takes 60*100/150 = 40; against 100 it takes 30.
            return dmg * 100f / (100f + Mathf.Max(0f, resistance));
        }

        /// <summary>No more regeneration of life: neither its own nor from boosts.</summary>
        public void ClearLifeRegenStats()
        {
            lifeRegen = 0f;
            // These boosts are removed directly, without OnBoostRemoved, so the controller's
            // onBoostRemove is not raised for them.
            _boosts.RemoveAll(b => b.type == BoostType.LifeRegen);
        }

        public bool HasBoost(BoostType type)
        {
            return _boosts.Exists(b => b.type == type);
        }

        public float BoostSum(BoostType type)
        {
            float sum = 0f;
            foreach (EntityBoost boost in _boosts)
            {
                if (boost.type == type)
                {
                    sum += boost.val;
                }
            }
            return sum;
        }

        public List<EntityBoost> GetBoosts(BoostType type)
        {
            return _boosts.FindAll(b => b.type == type);
        }

        public EntityBoost GetBoost(string boostName)
        {
            // FindLast returns the most recently added boost with that name, or the default value
            // when none matches.
            return _boosts.FindLast(b => b.name == boostName);
        }

        internal void AddBoost(EntityBoost boost)
        {
            // Counts the copies already held. At the cap (maxStacks, at least 1) the oldest copy
            // is dropped, so a boost with maxStacks 0 or 1 refreshes rather than stacks. For
            // example, maxStacks 3 with three copies held drops the first copy and adds the new
            // one.
            List<EntityBoost> stacks = _boosts.FindAll(b => b.IsCopyOf(boost));
            if (stacks.Count >= Mathf.Max(1, boost.maxStacks))
            {
                _boosts.Remove(stacks[0]);
            }
            // The list stores the value returned by Apply, not the boost that was passed in.
            _boosts.Add(boost.Apply());
        }

        internal void RemoveBoost(EntityBoost boost)
        {
            RemoveBoosts(b => b.IsCopyOf(boost));
        }

        internal void RemoveBoosts(bool expiredOnly)
        {
            // With false, every boost is removed (the controller does this on death and respawn).
            // With true, only boosts whose EndTime is now or past are removed, which the
            // controller does each frame.
            RemoveBoosts(b => !expiredOnly || b.EndTime <= Time.time);
        }

        private void RemoveBoosts(Predicate<EntityBoost> match)
        {
            // Loops over a FindAll copy, so removing from _boosts inside the loop is allowed; each
            // boost is reported to the controller after it is removed.
            foreach (EntityBoost boost in _boosts.FindAll(match))
            {
                _boosts.Remove(boost);
                Controller.OnBoostRemoved(boost);
            }
        }

        /// <summary>
        /// Virtual so that Hero can record its death time before listeners run; the controller
        /// calls it after the state is already Dead.
        /// </summary>
        internal virtual void OnDeath()
        {
            if (onDeath != null)
            {
                onDeath(this);
            }
        }

        /// <summary>
        /// The controller calls this last in Respawn, after life, position and state are restored.
        /// </summary>
        internal virtual void OnRespawn()
        {
            if (onRespawn != null)
            {
                onRespawn(this);
            }
        }
    }
}
