/*
 * Adds a hero's command handling to the base controller: each Update runs the base frame, lets the
 * AI think, then works through the skill queue. Skill commands join a first-in, first-out queue
 * that CastQueuedSkills drains in order. Entries that can no longer be cast are dropped, a skill
 * that is not ready or is blocked holds the queue, and an out-of-range target sends the hero
 * walking toward it until a later frame. Movement commands set the hero's attack, follow and move
 * targets. Cast stops the hero and activates the skill according to its targeting type.
 */
using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controller.Dispatcher;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// The controller of a hero on the game master: carries out its player's (or its AI's)
    /// commands. Skills wait in a queue until they are ready and their target is in range, the
    /// hero walking to it meanwhile.
    /// </summary>
    public class HeroMasterController : EntityController
    {
        /// <summary>Half the width, in degrees, of the cone a directed target search looks in.</summary>
        private const float DirectionCone = 45f;

        /// <summary>
        /// Entries are cast strictly in order, so a stalled first entry holds back everything
        /// behind it.
        /// </summary>
        private readonly List<KeyValuePair<Skill, SkillParams>> _skillQueue = new List<KeyValuePair<Skill, SkillParams>>();

        public HeroMasterController(Hero hero) : base(hero)
        {
            Hero = hero;
            heroAI = new HeroAI(this);
        }

        public Hero Hero { get; private set; }

        public HeroAI heroAI;

        public int QueuedSkills { get { return _skillQueue.Count; } }

        public override void Update()
        {
            base.Update();
            // Whatever the AI queues is tried in this same frame by CastQueuedSkills.
            heroAI.Update();
            CastQueuedSkills();
        }

        public void MoveToPositionOnMap(Vector3 position)
        {
            Hero.AttackTarget = null;
            Hero.FollowTarget = null;
            Hero.MoveTargetPosition = position;
        }

        /// <summary>Attacks an enemy, follows an ally.</summary>
        public void AttackOrFollow(IEntityControllable target)
        {
            if (target == null)
            {
                return;
            }
            // Only the team decides: any other team is attacked, and the same team is followed.
            bool enemy = target.EntityTeam != Hero.EntityTeam;
            Hero.AttackTarget = enemy ? target : null;
            Hero.FollowTarget = enemy ? null : target;
        }

        /// <summary>
        /// Attacks the nearest other enemy of that type (any for MOBA), only among those within the
        /// cone around angle (degrees from +z) when one is given.
        /// </summary>
        public void AttackNextTarget(EType type, float? angle)
        {
            Entity next = null;
            float nearestSqr = float.MaxValue;
            foreach (Entity entity in Singleton<EntityManager>.instance.GetEntitiesOfType(type))
            {
                Vector3 offset = entity.Position - Hero.Position;
                offset.y = 0f;
                // Skips untargetable entities, allies and the current attack target, so repeated
                // calls move on to another enemy. With an angle, the search looks along +z turned
                // by angle about the vertical axis and skips anything more than 45 degrees off it;
                // for example, angle 90 looks along +x.
                if (!entity.IsTargetable || entity.EntityTeam == Hero.EntityTeam || entity == Hero.AttackTarget as Entity
                    || (angle.HasValue && Vector3.Angle(Quaternion.Euler(0f, angle.Value, 0f) * Vector3.forward, offset) > DirectionCone))
                {
                    continue;
                }
                if (offset.sqrMagnitude < nearestSqr)
                {
                    next = entity;
                    nearestSqr = offset.sqrMagnitude;
                }
            }
            // With no candidate, the current target stays as it is.
            if (next != null)
            {
                AttackOrFollow(next);
            }
        }

        public void UseSkill(Skill skill, SkillParams skillParams)
        {
            if (skill != null)
            {
                _skillQueue.Add(new KeyValuePair<Skill, SkillParams>(skill, skillParams));
                // Tried at once, so a ready skill in range is cast within this call.
                CastQueuedSkills();
            }
        }

        public void ClearSkillQueue()
        {
            _skillQueue.Clear();
        }

        public void IncreaseSkillLvl(int slot)
        {
            Skill skill = Hero.GetSkill(slot);
            // Needs a spare point, a skill in that slot and room below its max level; otherwise
            // nothing changes.
            if (skill != null && Hero.SkillPoints > 0 && skill.Level < skill.MaxLevel)
            {
                skill.Level++;
                Hero.SkillPoints--;
            }
        }

        /// <summary>Buys an item (a skill with a price) at a vendor into its inventory.</summary>
        public void BuyItem(Id itemId, VendorEntity vendor)
        {
            SkillData item = Singleton<InitDataManager>.instance.GetSkillByName(itemId.Value);
            // Gold is taken only after AddItem returns non-null. Any failed check leaves gold and
            // inventory untouched; for example, a price of 300 with 250 gold does nothing.
            if (vendor == null || item == null || item.price <= 0 || Hero.Gold < item.price || Hero.Inventory.AddItem(item) == null)
            {
                return;
            }
            Hero.Gold -= item.price;
        }

        /// <summary>Uses up the item of a slot: its skill is cast once, at once.</summary>
        public void UseItem(Id itemId, int slot, SkillParams skillParams)
        {
            // The slot must still hold that item by name, so an old slot index cannot use a
            // different item.
            if (slot < 0 || slot >= Hero.Items.Length || Hero.Items[slot] != itemId.Value || Hero.IsCastingBlockedByBoostsOrDeath)
            {
                return;
            }
            // The item is removed before the cast, and the one-time skill skips the queue's
            // readiness and range checks.
            Hero.Inventory.RemoveItem(slot);
            Skill skill = Singleton<SkillManager>.instance.CreateOneTimeSkill(itemId.Value, Hero);
            skill.PostInitialize();
            Cast(skill, skillParams);
        }

        /// <summary>Back to the hero's spawn point (its base).</summary>
        public void Teleport()
        {
            // Queued skills are dropped, so none of them sends the hero walking back after the
            // jump.
            ClearSkillQueue();
            Hero.AttackTarget = null;
            Hero.Position = Hero.SpawnPoint;
            Hero.MoveTargetPosition = Hero.SpawnPoint;
        }

        /// <summary>Walks along the joystick's direction; zero stops.</summary>
        public void MoveInDirection(Vector3 direction)
        {
            Hero.DirectionOfJoy = direction;
            Hero.AttackTarget = null;
            Hero.FollowTarget = null;
            // Replaces any earlier walk target with the hero's own position.
            Hero.MoveTargetPosition = Hero.Position;
        }

        private void CastQueuedSkills()
        {
            while (_skillQueue.Count > 0)
            {
                Skill skill = _skillQueue[0].Key;
                SkillParams skillParams = _skillQueue[0].Value;
                IEntityControllable target = skillParams.targetEntity;
                // Dropped for good: every entry once the hero is dead, and entity-targeted skills
                // whose target is gone or untargetable.
                if (Hero.State == EntityState.Dead || (skill.TargetingType == Skill.TargetType.Entity && (target == null || !target.IsTargetable)))
                {
                    _skillQueue.RemoveAt(0);
                    continue;
                }
                // Returns and keeps the entry: a skill on cooldown, or a stunned or silenced hero,
                // holds the whole queue.
                if (!skill.IsReady || Hero.IsCastingBlockedByBoostsOrDeath)
                {
                    return;
                }
                Vector3 aim = skill.TargetingType == Skill.TargetType.Entity ? target.Position : skillParams.targetPosition;
                bool aimed = skill.TargetingType == Skill.TargetType.Entity || skill.TargetingType == Skill.TargetType.Pos;
                // Only entity and position skills check range, and a Range of 0 means no limit.
                // For example, with Range 6 and a target 10 away on the ground plane, 100 > 36, so
                // the hero walks to the aim point and the entry waits.
                if (aimed && skill.Range > 0f && (aim - Hero.Position).ToVec2XZ().sqrMagnitude > skill.Range * skill.Range)
                {
                    Hero.AttackTarget = null;
                    Hero.MoveTargetPosition = aim;
                    return;
                }
                _skillQueue.RemoveAt(0);
                Cast(skill, skillParams);
            }
        }

        internal void Cast(Skill skill, SkillParams skillParams)
        {
            // Clears the walk target first, so the hero casts where it stands.
            Hero.MoveTargetPosition = Hero.Position;
            switch (skill.TargetingType)
            {
                case Skill.TargetType.None:
                    skill.Activate();
                    break;
                case Skill.TargetType.Entity:
                    skill.Activate(skillParams.targetEntity);
                    break;
                case Skill.TargetType.Pos:
                    skill.Activate(skillParams.targetPosition);
                    break;
                case Skill.TargetType.Line:
                    skill.Activate(skillParams.startPosition, skillParams.endPosition);
                    break;
                case Skill.TargetType.Curve:
                    skill.Activate(skillParams.points);
                    break;
            }
        }
    }
}
