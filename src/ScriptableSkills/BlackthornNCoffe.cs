/*
 * Applies two temporary boosts to the casting hero when activated, one to ability power and one to
 * movement speed, each sized as a fraction of the hero's current stat, then spawns an effect that
 * follows the hero. Initialize reads the factor expressions and builds both boost objects once.
 * Activate only recomputes their values and hands them to the controller, so Initialize must run
 * first.
 */
using UnityEngine;
using Matrix;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class BlackthornNCoffe:ScriptableSkill
	{
		string			boostFactorStr;
		string			mSpeedBoostFactorStr;
		PotionFlask		flask;

		EntityBoost		powerBoost;
		EntityBoost		mSpeedBoost;

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );

			boostFactorStr = GetScriptableVal(SkillDescriptionStatisticType.PowerBoost);
			mSpeedBoostFactorStr = GetScriptableVal(SkillDescriptionStatisticType.MovementSpeedBonus);
			// Enum.Parse ignores case here and throws if the text names no PotionFlask member.
			flask = (PotionFlask)System.Enum.Parse( typeof(PotionFlask), GetScriptableVal( SkillDescriptionStatisticType.PotionFlask ), true );
			powerBoost = new EntityBoost(0f, true, BoostType.AbilityPower, 8f, hero, skillParent);
			mSpeedBoost = new EntityBoost(0f, true, BoostType.MSpeed, 8f, hero, skillParent);
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate () {
			float factor = CalcStr(boostFactorStr);
			// The boost is relative to the stat at activation time, e.g. 200 ability power with a
			// factor of 0.15 gives a boost of 30.
			powerBoost.val = hero.AbilityPower * factor;
			hero.Controller.HandleEntityBoost(powerBoost);
			factor = CalcStr(mSpeedBoostFactorStr);
			mSpeedBoost.val = hero.MoveSpeedBaseValue * factor;
			hero.Controller.HandleEntityBoost(mSpeedBoost);

			
			Transform  fxObject = EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects [ 0 ], Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity ).GetComponent<Transform> ();
			fxObject.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;
			
			return true;
		}
		
		#endregion
	}
}
