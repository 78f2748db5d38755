/*
 * Reads and removes the breach count an operator's hero has put on a target. Counts are stored in
 * SkillManager.OperatorBreachStacks under a key made from both ids, so each pair has its own
 * count. A missing table or entry counts as 0.
 */
using Assets._Controllable.BasicEntity;

namespace ScriptableSkills
{
    /// <summary>
    /// The breaches an operator's skills leave on a target, kept in SkillManager.OperatorBreachStacks
    /// by owner and target.
    /// </summary>
    public class TheBreach : ScriptableSkill
    {
        public static int GetBreachesCount(IHeroControllable owner, IMoverControllable target)
        {
            // Without a table, or with a null entry, the count is 0.
            object count = SkillManager.OperatorBreachStacks == null ? null : SkillManager.OperatorBreachStacks[Key(owner, target)];
            return count == null ? 0 : (int)count;
        }

        public static void RemoveBreachStacks(IHeroControllable owner, IMoverControllable target)
        {
            if (SkillManager.OperatorBreachStacks != null)
            {
                // Without a table there is nothing to remove.
                SkillManager.OperatorBreachStacks.Remove(Key(owner, target));
            }
        }

        private static string Key(IHeroControllable owner, IMoverControllable target)
        {
            // Owner 3 and target 12 give "3:12".
            return owner.Id + ":" + target.Id;
        }
    }
}
