/*
 * Declares three skill types that only pass initialisation to the ScriptableSkill base, so their
 * behaviour comes from the base class and their skill data.
 */
namespace ScriptableSkills
{
    public class BladeOil : ScriptableSkill
    {
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
        }
    }

    public class ArmorReinforcment : ScriptableSkill
    {
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
        }
    }

    public class TrinketCharm : ScriptableSkill
    {
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
        }
    }
}
