/*
 * Combines an instant heal with life and mana regeneration boosts when activated, then shows an
 * effect that follows the hero. Initialize builds the two regen boost objects once. Activate
 * resets their values from MaxLife and MaxMana on each use before applying them, so a Mini flask's
 * halving never accumulates.
 */
using UnityEngine;
using Matrix;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class GreenRefreshingPotion:ScriptableSkill
	{
		string			healFactorStr;
		float			healFactor;
		PotionFlask		flask;
		EntityBoost		hpRegen;
		EntityBoost		manaRegen;

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );

			healFactorStr = GetScriptableVal( SkillDescriptionStatisticType.Heal );
			flask = (PotionFlask)System.Enum.Parse( typeof(PotionFlask), GetScriptableVal(SkillDescriptionStatisticType.PotionFlask), true );
			hpRegen = new EntityBoost(0f, true, BoostType.LifeRegen, 5f, hero, skillParent);
			manaRegen = new EntityBoost(0f, true, BoostType.ManaRegen, 5f, hero, skillParent);
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate () {

			healFactor = CalcStr ( healFactorStr );
			// A Mini flask halves the instant heal, in step with the halving of both regen values
			// below.
			if( flask == PotionFlask.Mini ) { healFactor *= 0.5f; }
			
			hero.Controller.HandleSupport ( hero.MaxLife * healFactor, hero, skillParent );

			// Regen is a fixed 7.5% of the maximum, e.g. 1000 MaxLife gives 75, or 37.5 with a
			// Mini flask.
			hpRegen.val = hero.MaxLife * 0.075f;
			manaRegen.val = hero.MaxMana * 0.075f;
			if(flask == PotionFlask.Mini){
				hpRegen.val *= 0.5f;
				manaRegen.val *= 0.5f;
			}
			hero.Controller.HandleEntityBoost(hpRegen);
			hero.Controller.HandleEntityBoost(manaRegen);

			
			Transform  fxObject = EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects [ 0 ], Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity ).GetComponent<Transform> ();
			fxObject.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;
			
			return true;
		}
		
		#endregion
	}
}
