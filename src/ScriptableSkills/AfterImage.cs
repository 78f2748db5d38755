using Assets._Common;
using Assets._Controllable.BasicEntity;
using QTree;
// After Image - Two - Double
namespace ScriptableSkills
{
    // AfterImage from manual: strange clone that deceive an enemy aiming eyes, just to let you kill it with two enemy
    public class AfterImage : ScriptableSkill //skill 1 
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

        //************* Specific Methods***************

        //AoE clone! Clone the enemy, which in AoE created by this ability and enemy will esily detect as you
        public override bool Activate()
        {
            dmg = ScaleToAP(CalcStr(dmgStr));
            var list = QuadTreeFinder.FindRect(hero.QuadTreePosition, skillParent.ExplosionRange);
            foreach (var enemy in list)
            {
                // Only enemy heroes already carrying the MarkArmor boost from EntityShift are hit
                // and cloned.
                if (enemy.IsTargetable && enemy.EntityTeam != hero.EntityTeam && enemy.IsHero && IsBoostOnList("MarkArmor", enemy.ArmorBoosts))
                {
                    enemy.Controller.HandleHit(hero.Damage + dmg, hero, skillParent, false);
                    CreateClone(enemy);
                }
            }
            return true;
        }
        //Helpers
        public class CloneData
        {
            public Entity victim;
            public int hits;
        }
        /// <summary>
        /// Each clone keeps its own hit counter, so several clones can tick independently.
        /// </summary>
        private void CreateClone(Entity victim)
        {
            var data = new CloneData();
            data.victim = victim;
            data.hits = 0;
            skillParent.RunFunAfterTime(
                new Skill.AfterTimeRunFunArg(HitVictimWithClone),
                1,
                data);
        }
        /// <summary>
        /// Ticks once per second for a third of the hero's damage; the total number of ticks is
        /// WorkTime truncated to an int, e.g. WorkTime 3.7 gives 3 ticks.
        /// </summary>
        private void HitVictimWithClone(object obj)
        {
            var data = (CloneData)obj;
            ++data.hits;

            // A victim that has become untargetable is not hit, but the tick still counts towards
            // the limit.
            if (data.victim.IsTargetable)
            {
                data.victim.Controller.HandleHit(hero.Damage * 0.33f, hero, skillParent, false);
            }

            if (data.hits < (int)skillParent.WorkTime)
            {
                skillParent.RunFunAfterTime(
                    new Skill.AfterTimeRunFunArg(HitVictimWithClone),
                    1,
                    data);
            }
        }
    }

}
