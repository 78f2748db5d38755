/*
 * Heals the hero for a share of maximum life when activated and spawns an effect that follows the
 * hero's position. Initialize reads the heal expression and the flask size. Activate evaluates the
 * expression on each use, so the heal tracks the hero's current MaxLife.
 */
using UnityEngine;
using Matrix;
using Assets._Common;
using Assets._Controllable;

namespace ScriptableSkills
{
	public class GreenHealingPotion:ScriptableSkill
	{
		
		string		healFactorStr;
		float		healFactor;
		PotionFlask	flask;

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );

			
			healFactorStr = GetScriptableVal( SkillDescriptionStatisticType.Heal );
			flask = (PotionFlask)System.Enum.Parse( typeof(PotionFlask), GetScriptableVal( SkillDescriptionStatisticType.PotionFlask ), true );
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate () {
			
			// The factor is recomputed from the string on every activation, so the Mini halving
			// below never compounds across uses.
			healFactor = CalcStr ( healFactorStr );
			// A Mini flask halves the heal, e.g. a factor of 0.3 becomes 0.15.
			if( flask == PotionFlask.Mini ) { healFactor *= 0.5f; }
			
			hero.Controller.HandleSupport ( hero.MaxLife * healFactor, hero, skillParent );
			
			Transform  fxObject = EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects [ 0 ], Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity ).GetComponent<Transform> ();
			fxObject.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;
			
			return true;
		}
		
		#endregion
	}
}
