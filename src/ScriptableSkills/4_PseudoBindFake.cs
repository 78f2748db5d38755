using _GUI;
using Assets._Common;
using Assets._Manager;
using QTree;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
//World Break - Three - Free+FAke for chto to otpravit dannye
namespace ScriptableSkills
{
    public class Omni : ScriptableSkill
    {
        //************* General Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            
        }
        //WHAT DO THIS: tell, that target is next in list
        public override bool Activate()
        {
            if (hero.AttackTarget != null)
            {
                // Excluding the current target's id picks the nearest other enemy, cycling away
                // from the current one.
                hero.AttackTarget = WorldBreak.FindClosestTarget(hero, hero.AttackTarget.Id);
            }
            else
            {
                hero.AttackTarget = WorldBreak.FindClosestTarget(hero, -1);
            }
            return true;
        }

    }
    //************* "End of Soma" (It's FAKE world Break) skill from manual END***********************************

    public class Slash : ScriptableSkill //skill 2 
    {
        //base values
        private string dmgStr;                 //scripted part of ability damage
        private float dmg;                              //total damage
        private float customDmg;                        //passive upgrade value

        //************* General Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);//skill DESCRIPTION -> statistic -> damage
        }
        public override void PostInitialize()
        {
        }
        public override bool Activate()
        {
            dmg = ScaleToAP(CalcStr(dmgStr));
            // Hits only the current attack target and does nothing when it is missing or
            // untargetable.
            if (hero.AttackTarget != null && hero.AttackTarget.IsTargetable)
            {
                hero.AttackTarget.Controller.HandleHit(dmg + hero.Damage, hero, skillParent, false);
            }
            return true;
        }

    }

}
