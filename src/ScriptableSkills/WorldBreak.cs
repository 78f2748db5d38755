/*
 * Runs a channelled state in which the hero is rooted, disarmed and given a large penalty to being
 * seen, while its attack target is chosen automatically as the nearest enemy. Activate applies the
 * self boosts and a slow on enemy MOBA entities for WorkTime, sets stance 1, blocks clicks and
 * starts UpdateTargeting. UpdateTargeting repeats every 0.1 until time runs out or the hero dies,
 * then sets stance 0. FinishSkill runs on the stance change from 1 to 0 and restores clicks and
 * hides the effect. While in stance 1, OnAttackTargetChanged puts back the target last picked by
 * FindClosestTarget, and the local player gets camera and effect tracking.
 */
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using QTree;
using System.Collections.Generic;
using UnityEngine;
//World Break - Three - Free
namespace ScriptableSkills
{
    //**************************************************************************
    // WorldBreak from manual: active shift with cannel and disarm + target switch within
    public class WorldBreak : ScriptableSkill //skill 2 
    {
        private EntityBoost snareBoost;
        private EntityBoost vBoost;
        private EntityBoost disarmBoost;
        private EntityBoost slow;
        /// <summary>
        /// This is the Time.time at which the channel ends, and UpdateTargeting compares against
        /// it.
        /// </summary>
        private float activeEndTime = 0;

        private WorldBreakEffect worldBreakEffect;
        //************* General Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            snareBoost = new EntityBoost(1f, true, BoostType.Snare, 0, hero, skillParent);
            disarmBoost = new EntityBoost(1f, true, BoostType.Disarm, 0, hero, skillParent);
            // Applies a large negative ChanceToBeSeen for the duration of the channel.
            vBoost = new EntityBoost(-1000f, true, BoostType.ChanceToBeSeen, 0, hero, skillParent);
            // This named slow has an id offset from the name hash, and its value is rewritten for
            // each enemy.
            slow = new EntityBoost(0, false, BoostType.MSpeed, 0, hero, skillParent, "OtherWorldSlow", skillParent.NameHashCode + 10, 1);
            //skill DESCRIPTION -> statistic - nothing (hardcoded harmless skill)
            ((Hero)hero.LocalEntity).onStanceChange += new OnStanceChange(this.OnStanceChange);
            ((Hero)hero.LocalEntity).onAttackTargetChanged += new NewAttackTargetEvent(this.OnAttackTargetChanged);
        }
        public override void PostInitialize()
        {
        }

        //**********cloning hero, cannelling and pseudo-switching target from this*************
        public override bool Activate()
        {
            snareBoost.activeTime = skillParent.WorkTime;//from workType - stat is casting time
            disarmBoost.activeTime = skillParent.WorkTime;//from workType - stat is casting time
            vBoost.activeTime = skillParent.WorkTime;
            slow.activeTime = skillParent.WorkTime;

            hero.Controller.HandleEntityBoost(snareBoost);
            hero.Controller.HandleEntityBoost(disarmBoost);
            hero.Controller.HandleEntityBoost(vBoost);
            //current target = nearest
            hero.AttackTarget = FindClosestTarget(hero, -1);
            // The end time is fixed before UpdateTargeting's first run so that run can compare
            // against it.
            activeEndTime = Time.time + skillParent.WorkTime;
            UpdateTargeting();

            var enemyList = EntityManager.instance.GetEntitiesOfType(EType.MOBA);
            foreach (Entity enemy in enemyList)
            {
                // Every MOBA entity of another team is slowed by a third of its base move speed.
                if (enemy.EntityTeam != hero.EntityTeam)
                {
                    // Enemy MOBA entities are treated as Movers. For example, base speed 6 gives
                    // -0.33 × 6 = -1.98.
                    slow.val = -0.33f * ((Mover)enemy).MoveSpeedBaseValue;
                    enemy.Controller.HandleEntityBoost(slow);
                }
            }

            //change stance to cannel
            hero.Stance = 1;
            // All clicks are blocked during the channel, and FinishSkill lifts the block.
            ClickableObject.BlockAllClicks = true;
            return true;//always return true, because we can cast several times withink 4
        }


        private void UpdateTargeting()
        {
            // The channel ends when the time passes activeEndTime or the hero dies. Setting stance
            // 0 here is what leads to FinishSkill through OnStanceChange.
            if (activeEndTime <= Time.time || hero.State == EntityState.Dead)
            {
                hero.Stance = 0;
                return;
            }

            // If the target was lost, the nearest enemy is picked again.
            if (hero.AttackTarget == null)
            {
                hero.AttackTarget = FindClosestTarget(hero, -1);
            }

            // Camera and effect updates run only for the local player's own hero.
            if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHero.Id == hero.Id)
            {
                UpdateVisualTargeting();
            }

            // Polls every 0.1 for as long as the channel lasts.
            skillParent.RunFunAfterTime(
                new Skill.AfterTimeRunFun(this.UpdateTargeting),
                0.1f);
        }




        private void OnStanceChange(IHeroControllable sender, int before, int after)
        {
            if (before == 1 && after == 0)
            {
                FinishSkill();
            }
        }


        private void OnAttackTargetChanged(IAttackerControllable attacker, IEntityControllable target)
        {
            //accept to revoke target
            if (hero.Stance == 1 && lastFoundTarget != null && ((target == null) || (lastFoundTarget.Id != target.Id)))
            {
                if (lastFoundTarget.EntityTeam != hero.EntityTeam)
                {
                    hero.AttackTarget = lastFoundTarget;
                }
            }
        }

        private void FinishSkill()
        {
            ClickableObject.BlockAllClicks = false;
            // Setting the move target to the current position stops any pending movement.
            hero.MoveTargetPosition = hero.Position;
            if (worldBreakEffect != null && worldBreakEffect.gameObject.activeSelf)
                worldBreakEffect.gameObject.SetActive(false);
        }



        //*******************Visual targeting****************************
        private void UpdateVisualTargeting()
        {
            // Forces the camera toggle on during the channel.
            if (!_GUI._Daikon.HUD.HUDToggleCamera.instance.Checked)
            {
                _GUI._Daikon.HUD.HUDToggleCamera.instance.Checked = true;
            }
            
            //smooth rotation
            if (hero.AttackTarget != null)
            {
                CameraController.instance.SmoothLookAtPoint(hero.AttackTarget.Position);
            }

            // The effect is created once and then reused across casts, only being switched on and
            // off.
            if (worldBreakEffect == null)
            {
                Transform worldBreakFxInstance = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.WorldBreakEffect], EffectManager.instance.trans, Vector3.zero, Quaternion.identity, -1);
                worldBreakEffect = worldBreakFxInstance.gameObject.GetComponent<WorldBreakEffect>();
            }
            if (!worldBreakEffect.gameObject.activeSelf)
                worldBreakEffect.gameObject.SetActive(true);

            if (hero.AttackTarget != null)
                worldBreakEffect.SetTarget(hero.AttackTarget.Trans);
        }


        /// <summary>
        /// Because this field is static, it is shared by all instances and by every caller of
        /// FindClosestTarget, including other skills.
        /// </summary>
        private static Entity lastFoundTarget = null;

        //************Find pseudo target******************
        public static Entity FindClosestTarget(IHeroControllable hero, int idToIgnore = -1)
        {
            ICollection<Entity> entities = EntityManager.instance.GetEntitiesOfType(EType.MOBA);
            Entity closestTarget = null;
            // Only enemies closer than 100 units (squared distance 10000) are candidates. For
            // example, with enemies at 30 and 120 units the one at 30 is chosen, and if none are
            // in range the result is null.
            var smallestSqrDistance = 10000f;
            foreach (Entity enemy in entities)
            {
                // idToIgnore excludes one entity, which lets a caller pick the nearest enemy other
                // than its current target.
                if (enemy.IsTargetable && enemy.EntityTeam != hero.EntityTeam && enemy.Id != idToIgnore)
                {
                    var sqrDistance = (enemy.Position - hero.Position).sqrMagnitude;
                    if (sqrDistance < smallestSqrDistance)
                    {
                        smallestSqrDistance = sqrDistance;
                        closestTarget = enemy;
                    }
                }
            }
            // A non-null result becomes the target that OnAttackTargetChanged restores, while null
            // turns that restoring off.
            lastFoundTarget = closestTarget;
            return closestTarget;
        }

        #region USED FX
        enum UsedFX
        {
            WorldBreakEffect = 0
        }
        #endregion
    }
    //******************************World Break from manual END ***********************************


}
