/*
 * HeroMasterController ticks it every frame, but it thinks only when IsHeroControlledByAI is set,
 * the hero is alive and half a second has passed. When the hero has no attack target, it asks
 * AttackNextTarget for one. Then, if nothing is waiting in the skill queue, it queues the first
 * skill in slot order that is ready, has no period and reaches the target.
 */
using Assets._Controller.Dispatcher;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// Plays a hero when no player does: twice a second it makes sure the hero attacks the nearest
    /// enemy and casts the first ready skill that reaches it.
    /// </summary>
    public class HeroAI
    {
        private const float ThinkInterval = 0.5f;

        private readonly HeroMasterController _controller;
        private float _nextThinkTime;

        public HeroAI(HeroMasterController controller)
        {
            _controller = controller;
        }

        public bool IsHeroControlledByAI { get; set; }

        public void Update()
        {
            Hero hero = _controller.Hero;
            if (!IsHeroControlledByAI || hero.State == EntityState.Dead || Time.time < _nextThinkTime)
            {
                return;
            }
            _nextThinkTime = Time.time + ThinkInterval;
            if (hero.AttackTarget == null)
            {
                // Passes no angle, so the search covers every direction.
                _controller.AttackNextTarget(EType.MOBA, null);
            }
            IEntityControllable target = hero.AttackTarget;
            // Waiting while skills are queued keeps the AI from stacking up casts.
            if (target == null || _controller.QueuedSkills > 0)
            {
                return;
            }
            foreach (Skill skill in hero.Skills)
            {
                // Skills with no target reach by their explosion range and others by their range;
                // a null slot reaches 0 and is skipped.
                float reach = skill == null ? 0f : skill.TargetingType == Skill.TargetType.None ? skill.ExplosionRange : skill.Range;
                if (skill != null && skill.IsReady && skill.Data.period <= 0f && hero.HasInRange(target, reach))
                {
                    _controller.UseSkill(skill, new SkillParams
                    {
                        targetEntity = target,
                        targetPosition = target.Position,
                        startPosition = hero.Position,
                        endPosition = target.Position,
                        points = new[] { target.Position }
                    });
                    // At most one skill is queued per think.
                    return;
                }
            }
        }
    }
}
