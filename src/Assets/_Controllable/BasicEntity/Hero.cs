/*
 * Extends the mover with mana, skills, experience and respawn, and runs on a HeroMasterController
 * that it creates in place of the base controller. Awake forces the entity type to Hero before
 * registering, then builds the skill list from skillNames, keeping null for empty names so slots
 * stay aligned; skills are post-initialized only after all of them exist. Each Update regenerates
 * mana while the hero is alive. While it is dead, only the game master respawns it at SpawnPoint
 * once the timer that started at death runs out, and not when respawn is manual or a
 * SynchroRespawnQuest exists.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Controllable._EntityPreferences;
using Assets._Inventory.New;
using Assets._Controller.Dispatcher;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    public delegate void OnStanceChange(IHeroControllable sender, int before, int after);

    /// <summary>
    /// A hero: mana and ability power, its skills by slot (the four of its data, then its passives),
    /// gold (its wallet's cash) and items (its inventory's), its score, its level (a level takes
    /// experiencePerLevel times the level; each gives a skill point), and respawn at its spawn point
    /// RespawnInterval seconds after death (with the respawn waves of a SynchroRespawnQuest instead).
    /// </summary>
    public class Hero : Mover, IHeroControllable
    {
        public float maxMana = 100f;
        public float manaRegen = 1f;
        public float abilityPower;
        public float experiencePerLevel = 100f;
        public EnergyType energyType;
        public string[] skillNames = new string[0];
        public int SkillPoints;
        /// <summary>
        /// One entry per name in skillNames, null where the name was empty or no skill was created,
        /// so GetSkill can return null.
        /// </summary>
        public readonly List<Skill> Skills = new List<Skill>();

        /// <summary>
        /// Starts at 1; ExpProgress and AddExperience use experiencePerLevel times it as the cost
        /// of the current level.
        /// </summary>
        private int _level = 1;
        private int _stance;
        private float _deathTime;
        /// <summary>
        /// Applies until _animationEnd; after that, AnimationState reports 0.
        /// </summary>
        private int _animationState;
        private float _animationEnd;

        public event OnStanceChange onStanceChange;

        public float AbilityPower { get { return abilityPower + BoostSum(BoostType.AbilityPower); } }
        public float MaxMana { get { return maxMana; } }
        public float LostMana { get; set; }
        public float Mana { get { return MaxMana - LostMana; } }
        public Score Score { get; } = new Score();
        public IWallet Wallet { get; set; } = new Wallet();
        public IInventory<ISlot<IBaseItem>> Inventory { get; set; } = new BaseInventory(6);
        public string CharacterName { get { return entityName; } }
        public EnergyType SkillEnergyType { get { return energyType; } }
        public bool IsControlledByLocalInput { get { return Controller.IsLocalInput; } }
        public float Experience { get; private set; }
        public override int Lvl { get { return _level; } }
        /// <summary>
        /// For example, experiencePerLevel 100 at level 3 needs 300, so 150 experience gives 0.5.
        /// </summary>
        public override float ExpProgress { get { return Experience / (experiencePerLevel * _level); } }

        public float Gold
        {
            get { return Wallet.Cash; }
            set { Wallet.Cash = value; }
        }

        /// <summary>The item of each inventory slot by name, null when empty.</summary>
        public string[] Items { get { return Inventory.Slots.Select(s => s.Item == null ? null : s.ItemId.Value).ToArray(); } }
        public System.Random RandomGenerator { get; private set; }
        public float RespawnInterval { get; set; } = 5f;
        /// <summary>
        /// For example, a hero that died at 40 with interval 5 reads 3 at 42; the value never goes
        /// below 0 and is 0 while alive.
        /// </summary>
        public float TimeLeftToRespawn { get { return State == EntityState.Dead ? Mathf.Max(0f, _deathTime + RespawnInterval - Time.time) : 0f; } }
        public Vector3 ShootStartPosition { get { return Position + Vector3.up; } }
        public bool CanTeleport { get { return !IsCastingBlockedByBoostsOrDeath; } }
        public int AnimationState { get { return Time.time < _animationEnd ? _animationState : 0; } }

        public int Stance
        {
            get { return _stance; }
            set
            {
                int before = _stance;
                _stance = value;
                if (before != value && onStanceChange != null)
                {
                    onStanceChange(this, before, value);
                }
            }
        }

        /// <summary>The skills are made once all of them can be found by slot, then post-initialized.</summary>
        protected override void Awake()
        {
            // Set before base.Awake, so the hero is already of type Hero when it registers.
            entityType = EType.Hero;
            base.Awake();
            // Seeded from the Id, so the same Id always yields the same random sequence.
            RandomGenerator = new System.Random(Id);
            foreach (string skillName in skillNames)
            {
                // An empty name keeps a null slot, so later skills keep their slot indices.
                Skill skill = string.IsNullOrEmpty(skillName) ? null : SkillManager.CreateSkill(skillName, this);
                if (skill != null)
                {
                    skill.transform.parent = transform;
                }
                Skills.Add(skill);
            }
            foreach (Skill skill in Skills.Where(s => s != null))
            {
                skill.PostInitialize();
            }
        }

        protected override EntityController CreateController()
        {
            return new HeroMasterController(this);
        }

        public override void SetInitValues(HeroInitValues values)
        {
            base.SetInitValues(values);
            maxMana = values.mana;
            abilityPower = values.abilityPower;
            // The four skill slots come first, then any passives; a null passives array adds none.
            skillNames = new[] { values.skill1, values.skill2, values.skill3, values.skill4 }.Concat(values.passives ?? new string[0]).ToArray();
        }

        protected override void Update()
        {
            base.Update();
            if (State != EntityState.Dead)
            {
                // For example, manaRegen 1 plus a ManaRegen boost of 2 over 0.5 s restores 1.5
                // mana, clamped to 0..MaxMana.
                LostMana = Mathf.Clamp(LostMana - (manaRegen + BoostSum(BoostType.ManaRegen)) * Time.deltaTime, 0f, MaxMana);
            }
            else if (Controller.IsEntityMaster && !IsManualRespawning && TimeLeftToRespawn <= 0f && SynchroRespawnQuest.instance == null)
            {
                Controller.Respawn(SpawnPoint);
            }
        }

        public void AddExperience(float experience)
        {
            Experience += experience;
            // A loop, so one large grant can give several levels. For example, at level 1 with 100
            // per level, 350 experience reaches level 2 with 250 left, then level 3 with 50 left,
            // for two skill points.
            while (Experience >= experiencePerLevel * _level)
            {
                // _level++ is a post-increment, so the cost subtracted is that of the level being
                // left.
                Experience -= experiencePerLevel * _level++;
                SkillPoints++;
                OnLevelUp();
            }
        }

        public Skill GetSkill(int slot)
        {
            // An out-of-range slot returns null, the same as an empty slot.
            return slot >= 0 && slot < Skills.Count ? Skills[slot] : null;
        }

        /// <summary>Forced, the skill is cast at once, wherever its target is; else it waits its turn as a command.</summary>
        public void UseSkill(Skill skill, SkillParams skillParams, bool force)
        {
            // The cast relies on CreateController having made a HeroMasterController.
            var controller = (HeroMasterController)Controller;
            if (force)
            {
                controller.Cast(skill, skillParams);
            }
            else
            {
                controller.UseSkill(skill, skillParams);
            }
        }

        /// <summary>Plays an animation (by id) instead of the state's own for duration seconds.</summary>
        public void SetTemporaryAnimationState(int animId, float speed, float duration)
        {
            _animationState = animId;
            _animationEnd = Time.time + duration;
        }

        internal override void OnDeath()
        {
            // Recorded before base.OnDeath, so onDeath listeners already see the respawn timer
            // running.
            _deathTime = Time.time;
            base.OnDeath();
        }

        internal override void OnRespawn()
        {
            // Mana is refilled and skills re-enabled after the onRespawn listeners have run.
            base.OnRespawn();
            LostMana = 0f;
            foreach (Skill skill in Skills.Where(s => s != null))
            {
                skill.OnEnableSkill();
            }
        }
    }
}
