/*
 * Bursts around the hero. Each targetable non-building enemy within the explosion range is
 * damaged, stunned and given a pull-trace effect. Movers also get a reflection at their spot
 * through the hero's first skill and are slid toward the hero. Damage is computed fresh on every
 * cast, with the damage customization acting as a multiplier.
 */
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._EntityLogic.ScriptableValues;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
    public class MirrorsEdge : ScriptableSkill
    {
        private enum UsedFX
        {
            PullTrace
        }

        private string dmgStr;

        private EntityBoost stun;

        private float customDmg;
        private float customRadius;
        private float customPull;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            
            stun = new EntityBoost(1f, false, BoostType.Stunned, 0.5f, hero, skillParent);
            
        }

        public override void PostInitialize()
        {

            customDmg = CustomizationValue(0) + 1;
            customRadius = CustomizationValue(1);
            customPull = CustomizationValue(2);

            
            // Radius customization is added to the range, not multiplied.
            skillParent.ExplosionRange += customRadius;

        }

        public override bool Activate()
        {
            var dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            var ents = QTree.QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.ExplosionRange);
            foreach (var e in ents)
            {
                if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam || e.IsBuilding) continue;
                e.Controller.HandleHit(dmg, hero, skillParent);
                e.Controller.HandleEntityBoost(stun);
                if (e.IsMover)
                {
                    ((ReflectionInIce)hero.GetSkill(0).ScriptableSkill).CreateReflection(e.Position, e);
                    // The reflection is placed at the enemy's position before the pull. The slide
                    // covers 2 + customPull units toward the hero over 0.1 s, so a customPull of 1
                    // gives 3 units.
                    e.Controller.SlideToPosition(e.Position + (hero.Position - e.Position).normalized * (2f + customPull), 0.1f);
                }
                    

                EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.PullTrace], e.Trans, e.Position, UnityEngine.Quaternion.identity);
            }
            
            return true;
        }

    }
}
