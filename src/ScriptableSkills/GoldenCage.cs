/*
 * Channels a cage at a target point. The hero is rooted and silenced; after one second the enemies
 * in the circle take damage and are held in place. While the channel lasts, each counted swipe
 * deals extra cage damage to them. Activate schedules SpawnCage after 1 s and FinishSkill after
 * WorkTime. SpawnCage starts CheckChanneling, which repeats every 0.3 s until the channel ends or
 * the hero is disabled. Swipes are counted in YenCageHits, stored in a data bundle whose change
 * event runs OnYenCageHitsChange to apply the damage. skillEndTime acts as the run flag: zero or
 * less means finished.
 */
using System;
using Assets._Common;
using Assets._Communication;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Network.Codes;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class GoldenCage : ScriptableSkill
    {
        /// <summary>
        /// Formula strings read once in Initialize and evaluated on every activation.
        /// </summary>
        private string dmgStr;
        private string dmgCageStr;
        private float dmg;
        private float dmgCage;

        //talents
        private float customDmg;
        private float customWorkTime;
        /// <summary>
        /// Talent values; customSwipes is truncated to an int and added to maxSwipeCount.
        /// </summary>
        private int customSwipes;

        /// <summary>
        /// Time.time at which the channel ends; set in Activate and zeroed by FinishSkill.
        /// </summary>
        private float skillEndTime;
        private Transform cage;
        private Vector3 targetPos;
        /// <summary>
        /// Last sampled mouse position; Vector2.zero means no sample yet.
        /// </summary>
        private Vector2 lastMousePos;
        /// <summary>
        /// Base cap of nine swipes, which the talent raises.
        /// </summary>
        private int maxSwipeCount = 9;

        private IDataBundle data;

        private EntityBoost selfSilence;
        private EntityBoost selfRoot;

        private bool interrupted;

        private enum UsedFX { Cage }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            dmgCageStr = GetScriptableVal(SkillDescriptionStatisticType.DamageYenCage);

            // Bundle keyed by the hero id; YenCageHits reads and writes through it.
            data = BundleManager.NewBundle(hero.Id);
            data.addOnChangeEvent(BundleProperty.YenCageHits, OnYenCageHitsChange);
            // The hero's death ends the channel.
            hero.LocalEntity.onStateChanged += OnStateChange;

            // Both boosts last WorkTime, and FinishSkill removes them early.
            selfSilence = new EntityBoost(1f, true, BoostType.Silenced, skillParent.WorkTime, hero, skillParent);
            selfRoot = new EntityBoost(1f, true, BoostType.Snare, skillParent.WorkTime, hero, skillParent);
        }

        public override void PostInitialize()
        {
            InitCustomization();
        }

        private void InitCustomization()
        {
            customDmg = 1 + CustomizationValue(0);
            customWorkTime = CustomizationValue(1);
            customSwipes = (int)CustomizationValue(2);

            // The talent lengthens the channel and both self boosts together, so they stay in
            // step.
            skillParent.WorkTime += customWorkTime;
            selfSilence.activeTime += customWorkTime;
            selfRoot.activeTime += customWorkTime;
            maxSwipeCount += customSwipes;
        }

        public override bool Activate(Vector3 pos)
        {
            interrupted = false;

            // Both damages are scaled by AP first and then by the talent multiplier.
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            dmgCage = ScaleToAP(CalcStr(dmgCageStr)) * customDmg;

            // Zeroing the counter reaches the change handler with zero, which deals no damage.
            YenCageHits = 0;
            lastMousePos = Vector2.zero;

            targetPos = pos;

            // The cage lands one second after the cast, which is why later durations use WorkTime
            // minus 1.
            skillParent.RunFunAfterTime(SpawnCage, 1f);

            skillEndTime = skillParent.WorkTime + Time.time;
            skillParent.RunFunAfterTime(FinishSkill, skillParent.WorkTime);

            hero.Controller.HandleEntityBoost(selfRoot);
            hero.Controller.HandleEntityBoost(selfSilence);

            if (SkillHeroIsLocal)
            {
                // For the local player, clicks are blocked and the camera turns to the target
                // until FinishSkill.
                ClickableObject.BlockAllClicks = true;
                Singleton<CameraController>.instance.SmoothLookAtPoint(pos);
            }

            return true;
        }

        private void OnStateChange(EntityState before, EntityState after, IEntityControllable entity)
        {
            if(after == EntityState.Dead)
            {
                // Death marks the channel as interrupted before ending it.
                interrupted = true;
                FinishSkill();
            }
        }

        private void SpawnCage()
        {
            // A channel already finished, e.g. by death within the first second, spawns no cage.
            if (skillEndTime <= 0f)
            {
                return;
            }

            // Circle on the x/z plane with radius ExplosionRange.
            var entities = QuadTreeFinder.FindCircle(targetPos.ToVec2XZ(),
                skillParent.ExplosionRange);

            foreach (var entity in entities)
            {
                if (entity.IsTargetable && entity.EntityTeam != hero.EntityTeam)
                {
                    entity.Controller.HandleHit(dmg, hero, skillParent);
                    // Holds each enemy within ExplosionRange of the centre for the rest of the
                    // channel.
                    entity.Controller.BindToPos(targetPos, skillParent.ExplosionRange,
                        0f, skillParent.WorkTime - 1);
                }
            }

            skillParent.RunFunAfterTime(CheckChanneling, 0.1f);

            cage = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Cage],
                            Singleton<EffectManager>.instance.trans, targetPos, Quaternion.identity);
            // Example: WorkTime 4 gives a cage lasting 3 s, ending together with the channel.
            cage.GetOrAddComponent<Autodestroy>().liveTime = skillParent.WorkTime - 1f;

            if (SkillHeroIsLocal)
            {
                GUIManager.instance.GameLayout.ChannelingHUDItem.StartChanneling(skillParent.WorkTime - 1f, skillParent); 
                Singleton<CameraController>.instance.enabled = false;
            }
        }

        private void CheckChanneling()
        {
            // The channel ends on a cleared flag, a timeout, silence, stun or forced movement.
            if (skillEndTime <= 0f || skillEndTime < Time.time || 
                hero.IsNegativeSilenced || hero.IsStunned || hero.IsForcedToMove)
            {
                // Counts as interrupted only when it ends before the scheduled end time.
                interrupted = skillEndTime >= Time.time;
                FinishSkill();
                return;
            }

            var entities = QuadTreeFinder.FindCircle(targetPos.ToVec2XZ(),
                skillParent.ExplosionRange);

            foreach (var entity in entities)
            {
                if (entity.IsTargetable && entity.EntityTeam != hero.EntityTeam)
                {
                    // Renews a short 0.2 s bind on each poll.
                    entity.Controller.BindToPos(targetPos, skillParent.ExplosionRange, 0f, .2f);
                }
            }


            // Rescheduled before the swipe check; if a swipe ends the skill, the next poll sees
            // skillEndTime at zero and stops, since FinishSkill returns at once.
            skillParent.RunFunAfterTime(CheckChanneling, 0.3f);

            if (Singleton<PlayerManager>.instance.LocalHero != null &&
                Singleton<PlayerManager>.instance.LocalHero.Id == hero.Id)
            {
                // Swipe sampling runs only where this hero is the local player's hero.
                var newPos = Input.mousePosition.ToVec2XY();

                if (lastMousePos != Vector2.zero)
                {
                    // A swipe is a mouse move longer than a tenth of the screen width between
                    // polls; on a 1920 px screen that is more than 192 px.
                    var swipeMinLength = Screen.width * .1f;
                    if ((lastMousePos - newPos).sqrMagnitude  > swipeMinLength * swipeMinLength)
                    {
                        if (YenCageHits < maxSwipeCount)
                        {
                            YenCageHits += 1;
                        }
                    }
                    else
                    {
                        // Small moves keep the old sample, so a slow drag adds up until it crosses
                        // the threshold.
                        newPos = lastMousePos;
                    }
                }
                lastMousePos = newPos;
            }

            if (SkillHeroIsLocal)
            {
                Singleton<CameraController>.instance.SmoothLookAtPoint(targetPos);
            }

            // An AI-controlled hero on the master gains one swipe per poll, up to the cap; with a
            // cap of 9 and 0.3 s polls, it reaches the cap in about 2.7 s.
            if (hero.Controller.IsEntityMaster && ((HeroMasterController)hero.Controller).heroAI.IsHeroControlledByAI &&
                YenCageHits < maxSwipeCount)
            {
                YenCageHits += 1;
            }
        }

        private void FinishSkill()
        {
            // Guards against running cleanup twice from the timer, death and the swipe cap.
            if (skillEndTime <= 0f)
            {
                return;
            }

            skillEndTime = 0f;

            hero.Controller.HandleRemoveEntityBoost(selfRoot);
            hero.Controller.HandleRemoveEntityBoost(selfSilence);

            // Ends the cage visual at once.
            if (cage != null)
                cage.GetComponent<Autodestroy>().liveTime = 0;

            if (SkillHeroIsLocal)
            {
                GUIManager.instance.GameLayout.ChannelingHUDItem.StopChanneling();
                Singleton<CameraController>.instance.enabled = true;
                ClickableObject.BlockAllClicks = false;
            }

            // Sets a temporary animation state when the channel ends.
            hero.SetTemporaryAnimationState(1200000, 1f, .2f);
        }

        private void OnYenCageHitsChange(BundleProperty key, object value, Type type)
        {
            var intVal = (int)value;
            // Each positive change deals one cage hit to every enemy in the circle.
            if (intVal > 0)
            {
                var entities = QuadTreeFinder.FindCircle(targetPos.ToVec2XZ(),
                    skillParent.ExplosionRange);

                foreach (var entity in entities)
                {
                    if (entity.IsTargetable && entity.EntityTeam != hero.EntityTeam)
                    {
                        entity.Controller.HandleHit(dmgCage, hero, skillParent);
                    }
                }

                // Reaching the swipe cap ends the channel early.
                if (intVal >= maxSwipeCount)
                {
                    FinishSkill();
                }
            }
        }

        /// <summary>
        /// Swipe counter stored in the data bundle, whose change event is handled by
        /// OnYenCageHitsChange.
        /// </summary>
        public int YenCageHits
        {
            get { return data.getInt(BundleProperty.YenCageHits); }
            set { data.setInt(BundleProperty.YenCageHits, value); }
        }
    }
}
