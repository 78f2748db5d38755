/*
 * Opens an earthquake zone at a target point one second after casting. For WorkTime, once per
 * second, it damages and slows enemies inside and can heal the hero standing in it.
 * CheckEarthquake and CheckRaven reschedule themselves until earthquakeEndTime passes.
 * IsInEarthquake is public and FlightOfRavenLord also reads it. CheckRaven waits for the raven
 * bullet of the slot 0 skill to enter the zone, then launches a vapor bullet round the zone's rim.
 * The vapor's explosion resets this skill's cooldown.
 */
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class WeddingRing : ScriptableSkill
    {
        /// <summary>
        /// Formula strings evaluated on each activation in Activate.
        /// </summary>
        private string dmgStr;
        private string dmgRavenStr;
        private string slowFactorStr;
        private float dmg;
        private float dmgRaven;

        //talents
        private float customDmg;
        /// <summary>
        /// customDmg multiplies damage, customSlow adds to the slow factor, and customHeal is the
        /// share of dealt damage that is healed.
        /// </summary>
        private float customSlow;
        private float customHeal;

        private Vector3 earthquakePosition;

        private EntityBoost slow;

        private float dmgDealt;

        private float slowFactor;
        /// <summary>
        /// Starts at zero, so IsInEarthquake returns false until an earthquake starts.
        /// </summary>
        private float earthquakeEndTime;
        /// <summary>
        /// Squared radius, so IsInEarthquake can compare squared distances without a square root.
        /// </summary>
        private float sqrExplosionRange;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            dmgRavenStr = GetScriptableVal(SkillDescriptionStatisticType.DamageRaven);
            slowFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Slow);

            // val is replaced per target; each slow lasts 1.1 s, just over the 1 s tick, so
            // consecutive slows overlap.
            slow = new EntityBoost(0.05f, false, BoostType.MSpeed, 1.1f, hero, skillParent);
        }

        public override void PostInitialize()
        {
            InitCustomization();
        }

        private void InitCustomization()
        {
            customDmg = 1 + CustomizationValue(0);
            customSlow = CustomizationValue(1);
            customHeal = CustomizationValue(2);
        }

        public override bool Activate(Vector3 pos)
        {
            dmgDealt = 0f;
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            // Raven damage is scaled by AP but not by the damage talent.
            dmgRaven = ScaleToAP(CalcStr(dmgRavenStr));
            slowFactor = CalcStr(slowFactorStr);

            earthquakePosition = pos;

            // Cached per cast because IsInEarthquake is called often.
            sqrExplosionRange = skillParent.ExplosionRange * skillParent.ExplosionRange;

            // The zone starts one second after the cast.
            skillParent.RunFunAfterTime(StartEarthquake, 1f);

            return true;
        }

        private void StartEarthquake()
        {
            // The zone lasts WorkTime from its start, about WorkTime plus 1 s after the cast.
            earthquakeEndTime = Time.time + skillParent.WorkTime;
            CheckEarthquake();
            CheckRaven();
        }

        private void CheckEarthquake()
        {
            // Once the end time passes, the tick chain stops.
            if (earthquakeEndTime < Time.time)
            {
                return;
            }
            var entities = QuadTreeFinder.FindCircle(earthquakePosition.ToVec2XZ(), skillParent.ExplosionRange);
            foreach (var entity in entities)
            {
                if (entity.IsTargetable && entity.EntityTeam != hero.EntityTeam)
                {
                    dmgDealt += hero.CalculateHit(dmg, hero, skillParent);
                    entity.Controller.HandleHit(dmg, hero, skillParent);

                    if (entity.IsMover)
                    {
                        // Example: base speed 300 with slowFactor 0.2 and customSlow 0.1 gives val
                        // -90.
                        slow.val = -((Mover)entity).MoveSpeedBaseValue * (slowFactor + customSlow);
                        entity.Controller.HandleEntityBoost(slow);
                    }
                }
            }

            CheckYenInEarthquake();

            skillParent.RunFunAfterTime(CheckEarthquake, 1f);
        }

        private void CheckYenInEarthquake()
        {
            // Heals only with a non-zero talent; the heal uses the running damage total, so it
            // grows each tick.
            if (IsInEarthquake(hero.Position) && Mathf.Abs(customHeal) > 0.001f)
            {
                hero.Controller.HandleSupport(dmgDealt * customHeal, hero, skillParent);
            }
        }

        public bool IsInEarthquake(Vector3 pos)
        {
            if (earthquakeEndTime < Time.time)
            {
                return false;
            }
            // The edge is inclusive: a point exactly at ExplosionRange counts as inside.
            if ((earthquakePosition - pos).sqrMagnitude <= sqrExplosionRange)
            {
                return true;
            }
            return false;
        }

        private void CheckRaven()
        {
            if (earthquakeEndTime < Time.time)
                return;

            // Expects slot 0 to hold a FlightOfRavenLord.
            var yenPassive = hero.GetSkill(0).ScriptableSkill as FlightOfRavenLord;

            // Once the raven bullet is in the zone, one vapor is launched and polling stops;
            // otherwise it checks again every 0.1 s.
            if (yenPassive.LastBullet != null && IsInEarthquake(yenPassive.LastBullet.transform.position))
            {
                var vapor = EffectManager.ShotBullet(skillParent.Bullets[1],
                    yenPassive.LastBullet.transform.position, hero, 0f, skillParent) as TrackingBulletEffect;
                
                const int waypointsCount = 10;
                const float stepAngle = 360f / waypointsCount;
                // Degrees-to-radians factor for Sin and Cos.
                const float degreeToRadianRatio = 0.017444445f;
                // Starting angle, in degrees, between the x axis and the raven's offset from the
                // zone centre.
                var angle = Vector2.Angle(new Vector2(1f, 0f),
                    (yenPassive.LastBullet.transform.position - earthquakePosition).ToVec2XZ());
                var waypoints = new Vector3[waypointsCount];
                // Path radius plus the vapor's SecondaryRange explosion equals ExplosionRange, so
                // the explosion reaches the zone edge.
                var radius = skillParent.ExplosionRange - skillParent.SecondaryRange;
                // Ten points, 36 degrees apart, make one full turn; Sin gives x and Cos gives z.
                for (int i = 0; i < waypointsCount; i += 1)
                {
                    var x = earthquakePosition.x + Mathf.Sin(angle * degreeToRadianRatio) * radius;
                    var z = earthquakePosition.z + Mathf.Cos(angle * degreeToRadianRatio) * radius;
                    // Heights come from the height map, so the path follows the ground.
                    waypoints[i] = new Vector3(x, HeightMap.GetHeight(x, z), z);
                    angle -= stepAngle;
                }
                vapor.forcedExplosionRange = skillParent.SecondaryRange;
                // The vapor is deactivated while it is placed and given waypoints, then
                // reactivated.
                vapor.gameObject.SetActive(false);
                vapor.transform.position = waypoints[0];
                vapor.DefineWaypoints(waypoints);
                vapor.transform.LookAt(waypoints[1]);
                vapor.gameObject.SetActive(true);
                // The hit and explode events drive the damage and the cooldown reset.
                vapor.onHit += OnVaporBulletHit;
                vapor.onExplode += OnVaporBulletExplode;
                vapor.minLifeTime = 0f;
            }
            else
            {
                skillParent.RunFunAfterTime(CheckRaven, .1f);
            }
        }

        public void OnVaporBulletHit(IEntityControllable target)
        {
            if (target.IsTargetable && target.IsMover && target.EntityTeam != hero.EntityTeam)
            {
                // Vapor hits add to dmgDealt, so they also raise the heal.
                dmgDealt += hero.CalculateHit(dmgRaven, hero, skillParent);
                target.Controller.HandleHit(dmgRaven, hero, skillParent);
            }
        }

        private void OnVaporBulletExplode(Vector3 pos)
        {
            // The vapor's explosion resets this skill's cooldown.
            skillParent.ResetCooldown();
        }
    }
}
