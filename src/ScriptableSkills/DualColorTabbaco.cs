/*
 * Grants the hero an attack boost scaled from base damage plus a vampirism boost, and shows an
 * effect that follows the hero. Initialize builds both boost objects and fixes the vampirism value
 * from the flask size. Activate recomputes only the attack value before applying both boosts.
 */
using UnityEngine;
using Matrix;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class DualColorTabbaco:ScriptableSkill
	{
		string			dmgFactorStr;
		float			dmgFactor;
		PotionFlask		flask;

		EntityBoost		vampBoost;
		EntityBoost		dmgBoost;

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );
			
			dmgFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
			flask = (PotionFlask)System.Enum.Parse( typeof(PotionFlask), GetScriptableVal( SkillDescriptionStatisticType.PotionFlask ), true );
			dmgBoost = new EntityBoost(0f, true, BoostType.Attack, 8f, hero, skillParent);
			vampBoost= new EntityBoost(1f, true, BoostType.Vampirism, 8f, hero, skillParent);
			// Vampirism keeps the constructor value 1 for other flasks, and a Mini flask halves it
			// to 0.5. This is set once here, not on each activation.
			if(this.flask == PotionFlask.Mini) {
				vampBoost.val = 0.5f;		
			}
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate () {
			dmgFactor = CalcStr(dmgFactorStr);
			// Uses DamageBase rather than current damage, e.g. a base of 60 with a factor of 0.2
			// gives +12 attack.
			dmgBoost.val = hero.DamageBase * dmgFactor;
			hero.Controller.HandleEntityBoost(dmgBoost);
			hero.Controller.HandleEntityBoost(vampBoost);


			Transform  fxObject = EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects [ 0 ], Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity ).GetComponent<Transform> ();
			fxObject.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;
			
			return true;
		}
		
		#endregion
	}
}
