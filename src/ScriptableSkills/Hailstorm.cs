/*
 * Strikes a target point, then chains explosions across stored reflections. Activate computes the
 * damage, decrease and slow factors and hits enemies around the point with the explosion range. It
 * then switches to the secondary range and schedules HailStorm. Each HailStorm step shrinks the
 * damage, explodes the nearest reflection within range of the previous explosion, and reschedules
 * itself while one is found. The reflections are the list that the hero's first skill keeps in its
 * ScriptableData under key 0; each exploded reflection is removed from that list and destroyed, so
 * the chain never revisits it.
 */
using System.Collections.Generic;
using Assets;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._EntityLogic.ScriptableValues;

namespace ScriptableSkills
{
    public class Hailstorm : ScriptableSkill
    {
        private string dmgStr;
        private string slowFactorStr;
        private string dmgDecreaseFactorStr;

        private EntityBoost slow;

        private float dmg;
        private float slowFactor;
        private float dmgDecreaseFactor;
        private float explosionRange;

        private UnityEngine.Vector3 lastExplosionPos;

        private float customDmg;
        private float customRadius;
        private float customRange;
        private enum UsedFX
        {
            Thunder,
            Hailstorm
        }


        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            slowFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Slow);
            dmgDecreaseFactorStr = GetScriptableVal(SkillDescriptionStatisticType.DamageDecraseOnNextHit);

            
            slow = new EntityBoost(0f, false, BoostType.MSpeed, 3f, hero, skillParent);
            
        }

        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1;
            customRange = CustomizationValue(1);
            customRadius = CustomizationValue(2);
            skillParent.ExplosionRange += customRadius;
            skillParent.Range += customRange;

        }


        public override bool Activate(UnityEngine.Vector3 pos)
        {
            // Damage is computed once per cast; HailStorm then lowers this field in place, so each
            // chained explosion uses a smaller value.
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            dmgDecreaseFactor = CalcStr(dmgDecreaseFactorStr);
            slowFactor = CalcStr(slowFactorStr);
            explosionRange = skillParent.ExplosionRange;


            var thunder = EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.Thunder], EffectManager.instance.trans, pos, UnityEngine.Quaternion.identity);
            FindAndSetCustomizationForVFX(thunder);

            HitInRange(pos);
            lastExplosionPos = pos;
            // Set after the first hit, so only the chained explosions and the reflection search
            // use the secondary range.
            explosionRange = skillParent.SecondaryRange;
            skillParent.RunFunAfterTime(HailStorm, .25f);
            return true;
        }

        private void HailStorm()
        {
            // With a decrease factor of 0.2, damage 100 becomes 80, then 64, then 51.2 on
            // successive chained explosions.
            dmg -= dmg * dmgDecreaseFactor;
            lastExplosionPos = ExplodeReflectionOnPosition(lastExplosionPos);
            // Vector3.zero is the "nothing found" result of ExplodeReflectionOnPosition, so the
            // chain ends once no reflection lies within range of the last explosion.
            if (lastExplosionPos != UnityEngine.Vector3.zero && dmg > -1)
            {
                skillParent.RunFunAfterTime(HailStorm, .75f);
            }
        }


        private UnityEngine.Vector3 ExplodeReflectionOnPosition(UnityEngine.Vector3 pos)
        {
            UnityEngine.Transform foundRefl = null;
            object reflectionOut = null;
            List<UnityEngine.Transform> reflections = null;
            if (hero.GetSkill(0).ScriptableData.TryGetValue(0, out reflectionOut))
            {
                // Starting just above the squared range means only reflections within
                // explosionRange of pos can be picked; comparing squared distances avoids square
                // roots.
                float closest = explosionRange * explosionRange + 1;
                reflections = (List<UnityEngine.Transform>)reflectionOut;

                for (int i = 0; i < reflections.Count; i++)
                {
                    var refl = reflections[i];
                    // Destroyed Unity objects compare equal to null, so such entries are skipped.
                    if (refl != null)
                    {
                        var dist = (refl.position - pos).sqrMagnitude;
                        if (dist < closest)
                        {
                            foundRefl = refl;
                            closest = dist;
                        }
                    }
                }
            }

            if (foundRefl == null)
            {

                return UnityEngine.Vector3.zero;
            }
                

            pos = foundRefl.position;
            // Removing the reflection before destroying it keeps later searches from picking it
            // again.
            reflections.Remove(foundRefl);
            UnityEngine.Object.Destroy(foundRefl.gameObject);
            HitInRange(pos);
            var audio = skillParent.GetAudioEvent(SkillAudioEventCode.HailstormColdExplosion);
            AudioManager.instance.PlaySpecialEvent(hero, audio, pos, float.PositiveInfinity);
            EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.Hailstorm], EffectManager.instance.trans, pos, UnityEngine.Quaternion.identity);
            return pos;
        }

        private void HitInRange(UnityEngine.Vector3 pos)
        {
            // The 2D quad tree search uses x and z, so height is ignored.
            var ents = QTree.QuadTreeFinder.FindCircle(new UnityEngine.Vector2(pos.x, pos.z), explosionRange);
            foreach (var e in ents)
            {
                // Allies, untargetable entities and buildings are skipped.
                if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam || e.IsBuilding) continue;
                e.Controller.HandleHit(dmg, hero, skillParent);
                if (e.IsMover)
                {
                    // The shared slow boost is rewritten for each target: a slowFactor of 0.3 on
                    // base speed 300 gives -90.
                    slow.val = -slowFactor * ((Mover)e).MoveSpeedBaseValue;
                    e.Controller.HandleEntityBoost(slow);
                }

            }
        }

    }
}
