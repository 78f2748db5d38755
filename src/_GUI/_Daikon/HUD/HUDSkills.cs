using System.Collections.Generic;
using _GUI._Daikon.HUD.Item;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The skill bar of the selected hero: a button per skill slot showing its level, cooldown,
    /// mana cost and whether the hero lacks the mana; the local hero's plus buttons spend its skill
    /// points and its icon buttons cast.
    /// </summary>
    public class HUDSkills : HUDElement
    {
        public static HUDSkills instance;

        public List<SkillHUDItem> items = new List<SkillHUDItem>();

        private IHeroControllable _hero;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            foreach (SkillHUDItem button in items)
            {
                button.Plus.Click += (control, args) =>
                {
                    PlayerManager.InputDispatcher.IncreaseSkillLvl(button.Slot);
                    UpdateSkillPlusButtons();
                };
                button.iconButton.Click += (control, args) => UseSkill(button.Slot);
            }
        }

        /// <summary>
        /// The local hero casts the skill of the slot at its attack target (its position), or at
        /// its own position when it has none.
        /// </summary>
        private void UseSkill(int slot)
        {
            var hero = _hero == null ? null : _hero.LocalEntity as Hero;
            if (hero == null || !hero.IsControlledByLocalInput)
            {
                return;
            }
            IEntityControllable target = hero.AttackTarget;
            Vector3 at = target == null ? hero.Position : target.Position;
            PlayerManager.InputDispatcher.UseSkill(slot, new SkillParams { targetEntity = target, targetPosition = at, startPosition = hero.Position, endPosition = at, points = new[] { at } });
        }

        public void SelectEntity(IEntityControllable entity)
        {
            _hero = entity as IHeroControllable;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Slot = i;
                items[i].Skill = _hero == null ? null : _hero.GetSkill(i);
                items[i].Icon = items[i].Skill == null ? null : items[i].Skill.Icon;
            }
            UpdateSkillPlusButtons();
        }

        public void UpdateSkillPlusButtons()
        {
            var hero = _hero == null ? null : _hero.LocalEntity as Hero;
            foreach (SkillHUDItem item in items)
            {
                item.Plus.IsVisible = hero != null && hero.IsControlledByLocalInput && hero.SkillPoints > 0 && item.Skill != null && item.Skill.Level < item.Skill.MaxLevel;
            }
        }

        private void Update()
        {
            foreach (SkillHUDItem item in items)
            {
                Skill skill = item.Skill;
                if (skill == null)
                {
                    continue;
                }
                item.IsActive = skill.Level > 0;
                item.SetLevel(skill.Level, false);
                item.Activable = !_hero.IsCastingBlockedByBoostsOrDeath;
                item.Cooldown = skill.CoolDown > 0f ? skill.CooldownLeft / skill.CoolDown : 0f;
                item.CooldownCount = Mathf.CeilToInt(skill.CooldownLeft);
                item.Mana = Mathf.CeilToInt(skill.ManaCost);
                item.IsOOM = _hero.Mana < skill.ManaCost;
            }
        }
    }
}
