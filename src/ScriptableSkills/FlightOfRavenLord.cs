/*
 * Sends a raven projectile from the chosen end point back toward the hero, pulling the enemies it
 * hits toward the hero and damaging them, and giving the hero magic resistance when it comes back.
 * Activate stores both points and computes damage. OnBulletSpawn reverses the bullet's path, and
 * UpdateRavenPath keeps the return waypoint on the hero every 0.1 s while a bullet exists. A
 * passive part, wired in PostInitialize, puts a skull mark on enemies hit by the hero's skills in
 * slots 0, 1 and 3. An auto-attack on a marked enemy swaps the skull mark for a life-draining
 * raven mark.
 */
using System;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class FlightOfRavenLord : ScriptableSkill
    {
        private string dmgStr;
        private float dmg;

        //talents
        private float customDmg;
        private float customResistFactor;
        private float customRange;
        
        private Vector3 beg;
        private Vector3 end;

        private EntityBoost resistance;
        private EntityBoost skullMark;
        private EntityBoost ravenMark;

        /// <summary>
        /// Running total of damage dealt by this cast, reset in Activate.
        /// </summary>
        private float dmgDealt;

        private enum UsedStack { SkullMark, RavenMark }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);

            // Five-second boosts; the two marks also carry display names, ids offset from the
            // skill's hash, and stack slots.
            resistance = new EntityBoost(0.05f, false, BoostType.MagicResist, 5f, hero, skillParent);
            skullMark = new EntityBoost(1f, false, BoostType.None, 5f, hero, skillParent, "Skull mark",
                skillParent.NameHashCode + 10, 1);
            // val is set per target to minus one percent of its max base life, giving a negative
            // life regen.
            ravenMark = new EntityBoost(0f, false, BoostType.LifeRegen, 5f, hero, skillParent, "Raven over head",
                skillParent.NameHashCode + 11, 2);
        }

        public override void PostInitialize()
        {
            InitCustomValues();
            InitPassive();
        }

        private void InitCustomValues()
        {
            // Example: a talent value of 0.2 gives customDmg 1.2, raising damage by 20 percent.
            customDmg = 1 + CustomizationValue(0);
            customResistFactor = CustomizationValue(1);
            customRange = CustomizationValue(2);

            // Range grows on every call, so PostInitialize must run only once.
            skillParent.Range += customRange;

            // A zero resist talent leaves val at zero, and OnBulletHit then skips the boost.
            resistance.val *= customResistFactor;
        }

        public override bool Activate(Vector3 beg, Vector3 end)
        {
            this.beg = beg;
            this.end = end;

            dmg = ScaleToAP(CalcStr(dmgStr) * customDmg);

            dmgDealt = 0f;

            return true;
        }

        public override void OnBulletSpawn(BulletEffect bullet)
        {
            base.OnBulletSpawn(bullet);
            var trackingBullet = bullet as TrackingBulletEffect;
            trackingBullet.gameObject.SetActive(false);
            // Reversed path: the bullet starts at end and flies toward beg.
            var waypoints = new[] { end, beg };
            // The bullet is deactivated while it is repositioned and given waypoints, then
            // reactivated.
            trackingBullet.transform.position = end;
            trackingBullet.DefineWaypoints(waypoints);
            trackingBullet.transform.LookAt(beg);
            trackingBullet.gameObject.SetActive(true);

            // Starts the polling that keeps the return point on the hero.
            skillParent.RunFunAfterTime(UpdateRavenPath, .1f);
        }

        private void UpdateRavenPath()
        {
            // Polling ends once there is no current bullet.
            if (LastBullet == null)
            {
                return;
            }
            var trackingBullet = LastBullet as TrackingBulletEffect;
            // The second waypoint follows the hero's shoot point, so the raven flies back to where
            // the hero is now.
            trackingBullet.waypoints[1].position = hero.ShootStartPosition;
            skillParent.RunFunAfterTime(UpdateRavenPath, .1f);
        }

        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);
            // Only targetable movers react to the raven.
            if (!target.IsTargetable || !target.IsMover)
            {
                return;
            }
            if (target.Id == hero.Id)
            {
                // The resistance boost is skipped when talents leave it at about zero.
                if (Mathf.Abs(resistance.val) > 0.001f)
                {
                    hero.Controller.HandleEntityBoost(resistance);
                }
            }
            else if (target.EntityTeam != hero.EntityTeam)
            {
                // Expects slot 1 to hold a WeddingRing; enemies inside its active earthquake are
                // not pulled, and the others slide two units toward the hero over 0.2 s.
                if (!((hero.GetSkill(1).ScriptableSkill as WeddingRing).IsInEarthquake(target.Position)))
                {
                    target.Controller.SlideToPosition(target.Position + (hero.Position - target.Position).normalized * 2, .2f);
                }

                // Damage is tallied before it is applied.
                dmgDealt += hero.CalculateHit(dmg, hero, skillParent);
                target.Controller.HandleHit(dmg, hero, skillParent);
            }
        }

        //skill passive part
        private void InitPassive()
        {
            ((Hero)hero.LocalEntity).OnAutoAttackRelease += OnAARelease;
            // Hits from the skills in slots 0, 1 and 3 apply the skull mark.
            hero.GetSkill(0).onCurrentBulletHit += OnPassiveBulletHit;
            hero.GetSkill(1).onCurrentBulletHit += OnPassiveBulletHit;
            hero.GetSkill(3).onCurrentBulletHit += OnPassiveBulletHit;
        }

        private void OnAARelease(IAttackerControllable attacker, IEntityControllable target)
        {
            if (target.IsMover && target.IsTargetable && target.EntityTeam != hero.EntityTeam &&
                IsBoostOnList(skullMark.name, target.NonEffectBoosts))
            {
                target.Controller.HandleRemoveEntityBoost(skullMark);
                // Example: a max base life of 2000 gives val -20.
                ravenMark.val = -.01f * target.MaxBaseLife;
                target.Controller.HandleEntityBoost(ravenMark);

                // UsedStack values index skillParent.StackEffects, so the enum order must match
                // that array.
                EffectManager.CreateStack(skillParent.StackEffects[(int)UsedStack.RavenMark],
                    ravenMark.name, target, true);
            }
        }

        private void OnPassiveBulletHit(IEntityControllable victim)
        {
            if (victim.IsMover && victim.IsTargetable && victim.EntityTeam != hero.EntityTeam)
            {
                victim.Controller.HandleEntityBoost(skullMark);
                EffectManager.CreateStack(skillParent.StackEffects[(int)UsedStack.SkullMark], skullMark.name, victim, true);
            }
        }
    }
}
