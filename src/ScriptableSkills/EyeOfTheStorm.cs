/*
 * Runs a two-stage area strike at a target point, plus a growing ability-power bonus. Activate
 * damages and slows enemies within the explosion radius and remembers them. One second later,
 * SmallRadiusHit damages, stuns and lifts those of them within 1 unit of the centre on the ground
 * plane, then plays the explosion sound. Separately, PostInitialize creates an ability-power boost
 * that is refreshed every five seconds from kills and assists while the hero lives, and
 * OnEnableSkill restarts that refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Effects;
using QTree;
using Assets._Controllable._EntityPreferences;
// Eye Of the storm
namespace ScriptableSkills
{
    // EyeOfTheStorm from manual: DMG + Slow + DMG + ContAoE
    public class EyeOfTheStorm : ScriptableSkill //skill 2 
    {
        /// <summary>
        /// This is the delay between the wide hit and the small-radius hit.
        /// </summary>
        public const float HitDelayTime = 1.0f;
        public const float StunRadius = 1f;
        /// <summary>
        /// The squared radius lets the distance check skip a square root.
        /// </summary>
        public const float SqStunRadius = StunRadius * StunRadius;

        //base values
        private string dmgStr;
        private string slowFactorStr;
        private string secondDmgStr;
        /// <summary>
        /// These are the entities found at cast time. The delayed hit re-checks only these, so
        /// units that arrive later are not hit.
        /// </summary>
        List<Entity> targets;
        private EntityBoost slowBoost;
        private EntityBoost stun;
        private EntityBoost powerBoost;
        private Vector3 targetPos;
        private float customDmgScale;
        private float customStun;
        private float customSlow;



        //************* Base Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);//skill DESCRIPTION -> statistic - damage
            //specific variables
            slowFactorStr = GetScriptableVal(1);
            secondDmgStr = GetScriptableVal(2);
            slowBoost = new EntityBoost(0, false, BoostType.MSpeed, 3f, hero, skillParent);
            // The stun lasts 1.5 plus the customisation added in PostInitialize.
            stun = new EntityBoost(1, false, BoostType.Stunned, 1.5f, hero, skillParent);
        }

        #region EOTS_base
        //its cast\dash
        public override bool Activate(Vector3 pos)
        {
            targetPos = pos;
            var targ = new Vector2(pos.x, pos.z);
            // This is a circle query on the XZ plane using the skill's explosion range.
            targets = QuadTreeFinder.FindCircle(targ, skillParent.ExplosionRange);
            float finalDmg = CalcStr(dmgStr);
            // customDmgScale is 1 plus customisation value 0 and is set in PostInitialize. Before
            // then it is 0, and so is the damage.
            finalDmg = ScaleToAP(finalDmg) * customDmgScale;
            float slowFactor = CalcStr(slowFactorStr);
            foreach (Entity enemy in targets)
            {
                if (enemy.EntityTeam != hero.EntityTeam && enemy.IsTargetable)
                {
                    // Buildings take a third of the damage, e.g. 300 becomes 99.
                    enemy.Controller.HandleHit(
                        (enemy.IsBuilding ? .33f : 1) * finalDmg,
                        hero, skillParent, false
                    );

                    if (enemy.IsMover)
                    {
                        // The slow factor is a fraction of base move speed, e.g. 0.3 on speed 5
                        // gives a -1.5 boost.
                        slowBoost.val = -slowFactor * ((Mover)enemy).MoveSpeedBaseValue;
                        enemy.Controller.HandleEntityBoost(slowBoost);
                    }
                }
            }
            skillParent.RunFunAfterTime(
                new Skill.AfterTimeRunFun(this.SmallRadiusHit),
                HitDelayTime);
            return true;
        }
        #endregion

        //************* Update Behaviour***************
        private void SmallRadiusHit()
        {
            float finalSecondDmg = CalcStr(secondDmgStr);
            finalSecondDmg = ScaleToAP(finalSecondDmg) * customDmgScale;

            // Heights are zeroed so only horizontal distance counts. For example, an offset of
            // (0.6, 2, 0.8) gives 0.36 + 0.64 = 1, which is just inside the radius.
            targetPos.y = 0;
            foreach (Entity enemy in targets)
            {
                if ((enemy.EntityTeam != hero.EntityTeam) && enemy.IsTargetable)
                {
                    var enemyPos = enemy.Position;
                    enemyPos.y = 0;
                    if ((enemyPos - targetPos).sqrMagnitude <= SqStunRadius)
                    {
                        enemy.Controller.HandleHit(
                            (enemy.IsBuilding ? .33f : 1) * finalSecondDmg,
                            hero, skillParent, false
                        );

                        if (enemy.IsMover)
                        {
                            enemy.Controller.HandleEntityBoost(stun);
                            enemy.Controller.FlyOverGround(2, .75f);
                        }
                    }
                }
            }
            var audioEvent = skillParent.GetAudioEvent(SkillAudioEventCode.EyeOTSExplosion);
            AudioManager.instance.PlaySpecialEvent(hero, audioEvent, targetPos, float.PositiveInfinity);
        }


        public override void PostInitialize()
        {
            base.PostInitialize();
            // This AbilityPower boost has a very long duration. Its value is replaced on every
            // refresh.
            powerBoost = new EntityBoost(
                0, true,
                BoostType.AbilityPower, 100000f,
                hero, skillParent
            );
            RefreshPowerBoost();
            customDmgScale = CustomizationValue(0) + 1;
            customStun = CustomizationValue(1);
            customSlow = CustomizationValue(2);
            // Customisation extends the stun and slow durations once, during post-initialisation.
            stun.activeTime += customStun;
            slowBoost.activeTime += customSlow;
        }

        public override void OnEnableSkill(Skill skill)
        {
            base.OnEnableSkill(skill);
            // The guard skips the refresh before PostInitialize has created the boost.
            if (powerBoost != null) RefreshPowerBoost();
        }

        private void RefreshPowerBoost()
        {
            // The bonus is 5 per kill or assist, e.g. 3 kills and 4 assists give 35.
            powerBoost.val = 5 * (hero.Score.Kills + hero.Score.Assists);
            hero.Controller.HandleEntityBoost(powerBoost);

            // The refresh reschedules itself every 5 seconds. The chain stops once the hero is
            // found dead, and OnEnableSkill starts it again.
            if (hero.State != EntityState.Dead)
                skillParent.RunFunAfterTime(
                    new Skill.AfterTimeRunFun(this.RefreshPowerBoost),
                    5f
                );
        }
    }
}
