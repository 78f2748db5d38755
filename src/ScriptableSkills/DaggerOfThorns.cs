/*
 * Deals the skill projectile's damage to the first non-minion enemy it hits and grants the hero an
 * attack bonus against distant targets. Initialize hooks the hero's auto-attack start event. One
 * second after PostInitialize the bonus boost is created, and from then on each auto-attack on a
 * target beyond 5.5 units grants it. Damage comes from CalcFullDmg, which is also exposed through
 * IMakesDamage.Damage, so other code reads the same figure the hit uses.
 */
using Assets._Controllable._EntityPreferences;
using Assets._Effects.Skills.ScriptableSkills;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class DaggerOfThorns : ScriptableSkill, IMakesDamage//skill 0
    {
        private string dmgStr; // Scriptable damage string without compliting (scaling from stats)
        private IEntityControllable lastDryadTarget;
        private EntityBoost dryadSightBoost;
        private float customDmgScale;
        private float customRange;
        private float customCooldown;

        float IMakesDamage.Damage
        {
            get { return CalcFullDmg(); }
        }

        //==========================================================
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);
            ((Hero)hero.LocalEntity).OnAutoAttackStart += DryadSightUpdate;
        }
        public override void PostInitialize()
        {
            // Delayed by one second, so attacks started before then get no dryad sight.
            skillParent.RunFunAfterTime(
                new Skill.AfterTimeRunFun(InitDryadSight),
                1f);
            #region Customisation
            // Customisation value 0 adds to a base damage multiplier of 1, value 1 extends range,
            // and value 2 is subtracted from the cooldown.
            customDmgScale = CustomizationValue(0) + 1;
            customRange = CustomizationValue(1);
            customCooldown = CustomizationValue(2);
            skillParent.Range += customRange;
            skillParent.ChangeCoolDown(-customCooldown);
            #endregion
        }

        private void InitDryadSight()
        {
            // The boost is attributed to the hero's skill at index 3, and its id is offset by 10
            // from this skill's name hash. Its value is set on each use.
            dryadSightBoost = new EntityBoost(
                0, true,
                BoostType.Attack, 1,
                hero, hero.GetSkill(3),
                "Dryad sight",
                skillParent.NameHashCode + 10,
                1
            );
        }

        private void DryadSightUpdate(IAttackerControllable attacker, IEntityControllable target)
        {
            // The bonus applies only to targets beyond 5.5 units, e.g. DamageBase 60 gives 0.15 ×
            // 60 = 9 extra attack. Before InitDryadSight runs, the boost is null and nothing is
            // granted.
            if (target != null && dryadSightBoost != null && !hero.HasInRange(target, 5.5f))
            {
                dryadSightBoost.val = 0.15f * hero.DamageBase;
                hero.Controller.HandleEntityBoost(dryadSightBoost);
            }
            lastDryadTarget = target;
        }

        //=================================================================================================
        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);

            if (target.EntityTeam == hero.EntityTeam) return;
            if (target.EntityType == EType.Minion) return;

            float fulldmg = CalcFullDmg();

            target.Controller.HandleHit(fulldmg, hero, skillParent, false);

            // After dealing damage, the projectile is forced to explode if it has not already.
            if (lastBullet != null && lastBullet.IsExploded == false)
                lastBullet.ForceExplode();
        }

        private float CalcFullDmg()
        {
            // For example, an AP-scaled value of 80 with customisation value 0 of 0.25 gives 80 ×
            // 1.25 = 100.
            return ScaleToAP(CalcStr(dmgStr)) * customDmgScale;
        }
    }
}
