using System.Collections.Generic;
using UnityEngine;

namespace ScriptableSkills
{
    /// <summary>The support skill of a hero not in this game's data; only its shared emitters remain.</summary>
    public class SuccubSkillSupport : ScriptableSkill
    {
        public static List<GameObject> emitters;
    }
}
