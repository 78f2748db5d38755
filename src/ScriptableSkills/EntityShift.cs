/*
 * Strikes enemies around a chosen point one after another while the hero carries a hiding boost.
 * It also marks enemies with armour and magic-resistance reductions. Activate collects targetable
 * enemy movers in range, applies the hide boost for one WorkTime per victim and starts
 * HitNextTarget. HitNextTarget hits one victim per WorkTime interval and removes the hide boost
 * once the list is used up. Separately, PostInitialize hooks the hero's auto-attack release and
 * the bullet hits of this skill and of skill 6 to Mark, which applies both reductions.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using QTree;
using UnityEngine;
// Entity Shift - One - Shift
namespace ScriptableSkills
{
    // EntityShift from manual: all mark - soakers
    public class EntityShift : ScriptableSkill //skill 0 
    {
        //base values
        private string dmgStr;                 //scripted part of ability damage
        /// <summary>
        /// This value is set in Activate and read by every delayed HitNextTarget call, so a new
        /// Activate changes the damage of hits still pending.
        /// </summary>
        private float dmg;                              //total damage
        private float customDmg;                        //passive upgrade value

        //specific variables
        private EntityBoost markArmor;
        private EntityBoost markResist;
        private EntityBoost hideBoost; // cloning has is Reveal object, so you shoud immune this boost

        //************* General Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);//skill DESCRIPTION -> statistic -> damage
            // Both marks last 3 and use fixed ids offset from the name hash. Their values are
            // rewritten for each victim in Mark.
            markArmor = new EntityBoost(0, false, BoostType.Armor, 3f, hero, skillParent, "MarkArmor", skillParent.NameHashCode + 10, 1);
            markResist = new EntityBoost(0, false, BoostType.MagicResist, 3f, hero, skillParent, "MarkResist", skillParent.NameHashCode + 11, 1);
            hideBoost = new EntityBoost(1f, true, BoostType.WorldBane, 0, hero, skillParent);
        }



        //disallow shift to entities in base
        public override bool Activate(Vector3 pos)
        {
            dmg = ScaleToAP(CalcStr(dmgStr));
            // Candidates come from a rectangle query around the point on the ground plane. Only
            // targetable enemy movers are kept, which drops allies and non-movers.
            var tlist = QuadTreeFinder.FindRect(pos.ToVec2XZ(), skillParent.ExplosionRange);
            var listcopy = new List<Entity>();
            foreach (var entity in tlist)
            {
                if (entity.IsTargetable && entity.EntityTeam != hero.EntityTeam && entity.IsMover)
                {
                    listcopy.Add(entity);
                }
            }
            if (listcopy.Count > 0)
            {
                // The hide time covers one interval per victim, e.g. 3 victims with WorkTime 0.5
                // give 1.5.
                hideBoost.activeTime = (skillParent.WorkTime * listcopy.Count);
                hero.Controller.HandleEntityBoost(hideBoost);
                var hitdata = new EntityShiftHitData();
                hitdata.victims = listcopy;
                hitdata.nextVictimToHit = 0;
                // The first hit waits one WorkTime. The same hitdata object carries progress
                // between calls.
                skillParent.RunFunAfterTime(
                    new Skill.AfterTimeRunFunArg(this.HitNextTarget),
                    skillParent.WorkTime,
                    hitdata);
            }
            return true;
        }



        //************* Specific Methods***************
        public class EntityShiftHitData
        {
            public List<Entity> victims;
            public int nextVictimToHit;
        }

        private void HitNextTarget(object obj)
        {
            var hitdata = (EntityShiftHitData)obj;

            // Each call resumes from nextVictimToHit. Untargetable victims are passed over by the
            // loop's own increment.
            for (; hitdata.nextVictimToHit < hitdata.victims.Count; hitdata.nextVictimToHit++)
            {
                var targ = hitdata.victims[hitdata.nextVictimToHit];

                //skip '' dead
                if (!targ.IsTargetable)
                    continue;

                // The index is advanced by hand because the return below skips the loop increment.
                // For example, after victim 0 is hit, the next call starts at 1.
                hitdata.nextVictimToHit++;

                // Damage is the AP-scaled skill value plus the hero's attack damage.
                targ.Controller.HandleHit(dmg + hero.Damage, hero, skillParent, false);



                skillParent.RunFunAfterTime(
                    new Skill.AfterTimeRunFunArg(this.HitNextTarget),
                    skillParent.WorkTime,
                    hitdata);
                return;
            }


            //every target damged, return hero reveal
            hero.Controller.HandleRemoveEntityBoost(hideBoost);
        }





        //************* OnInvoke Methods***************
        public override void PostInitialize()
        {
            ((Hero)hero.LocalEntity).OnAutoAttackRelease += OnAARelease;
            hero.GetSkill(6).onSkillBulletHit += OnSkillHitToMark;//Guillotine cast
            skillParent.onSkillBulletHit += OnSkillHitToMark;
        }


        private void OnAARelease(IAttackerControllable attacker, IEntityControllable target)
        {
            Mark(target);
        }



        private void OnSkillHitToMark(Skill skill, BulletEffect bullet, IEntityControllable victim)
        {
            Mark(victim);
        }




        //************* Helpers ***************
        private void Mark(IEntityControllable victim)
        {
            //no allies
            if (victim.EntityTeam == hero.EntityTeam)
                return;

            //no entity base marking and no carrier base
            if (!victim.IsTargetable || !victim.IsMover)
                return;

            // Each mark reduces the stat by 20% of the victim's base value, e.g. ArmorBase 40
            // gives -8 armour.
            markArmor.val = victim.ArmorBase * -0.2f;
            markResist.val = victim.MagicResistanceBase * -0.2f;
            victim.Controller.HandleEntityBoost(markArmor);
            victim.Controller.HandleEntityBoost(markResist);
        }

    }
}
