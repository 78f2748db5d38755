/*
 * Puts the hero into stance 1 and spawns the stance's effect at the hero's position;
 * StandFirmPassive reads that stance to drain mana and end it.
 */
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class StandFirm : ScriptableSkill
    {
        public override bool Activate()
        {
            hero.Stance = 1;
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFx.StandFirm], 
                Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity);
            return true;
        }

        /// <summary>
        /// Index into skillParent.FXEffects.
        /// </summary>
        private enum UsedFx { StandFirm }
    }
}
