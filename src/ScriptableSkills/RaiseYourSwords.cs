/*
 * Boosts the caster's attack and gives every hero on the caster's team a movement-speed boost,
 * with an effect on each hero and a glow attached to a renderer part of the caster. Customization
 * values read in PostInitialize scale the damage and add to the speed and its duration, so
 * PostInitialize must run before Activate.
 */
using System.Collections.Generic;
using UnityEngine;
using Matrix;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class RaiseYourSwords:ScriptableSkill
	{
		string		dmgStr;
		string		speedUpStr;

		EntityBoost	speedUpBoost;
		EntityBoost dmgBoost;

		float customDmg;
		float customMspd;
		float customUptime;

		/// <summary>
		/// These values index into skillParent.FXEffects, so their order must match that array.
		/// </summary>
		enum UsedFX {
			SwordGlow,
			InitialAlly,
			InitialSelf,
		}

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );

			dmgStr = GetScriptableVal(0);
			speedUpStr = GetScriptableVal(1);
			dmgBoost = new EntityBoost(0f, true, BoostType.Attack, 5f, hero, skillParent);
		}

		#region implemented abstract members of Skill

		public override void PostInitialize ()
		{
			// Adding 1 turns the customization into a multiplier, e.g. a value of 0.2 gives 1.2
			// times the damage, and 0 leaves it unchanged.
			customDmg = CustomizationValue ( 0 ) + 1;
			customMspd = CustomizationValue( 1 );
			customUptime = CustomizationValue( 2 );
		}

		public override bool Activate ()
		{
			dmgBoost.val = ScaleToAP ( CalcStr ( dmgStr ) ) * customDmg;
			hero.Controller.HandleEntityBoost ( dmgBoost );
			// A new boost object is built on each activation, and that same object is handed to
			// every allied hero.
			speedUpBoost = new EntityBoost(CalcStr(speedUpStr) + customMspd, false, BoostType.MSpeed, 5f + customUptime, hero, skillParent);


			ICollection<Entity> heroList = Singleton<EntityManager>.instance.GetEntitiesOfType ( EType.Hero );
			// The foreach casts each Entity to IHeroControllable, so every entity returned for
			// EType.Hero must implement it or the cast throws.
			foreach ( IHeroControllable entity in heroList)
			{
				if(entity.EntityTeam == hero.EntityTeam)
				{
					entity.Controller.HandleEntityBoost ( speedUpBoost );
					// The caster also passes the team check, so it gets the InitialSelf effect
					// while other allies get InitialAlly.
					Transform  fxObject = EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects[entity.Id == hero.Id ? (int)UsedFX.InitialSelf : (int)UsedFX.InitialAlly], Singleton<EffectManager>.instance.trans, entity.Position, Quaternion.identity );
					fxObject.gameObject.AddComponent<PositionFollow>().target = entity.Trans;
					fxObject.gameObject.AddComponent<VisibilityFollow>().target = entity.MainRenderer;
				}
			}

			// The glow is parented to the transform of the renderer's first otherImportant entry,
			// so it moves with that object.
			Transform swordFollow = hero.LocalEntity.MainRendererComponent.otherImportant[0].transform;
			EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects[(int)UsedFX.SwordGlow], swordFollow, swordFollow.position, swordFollow.rotation );
			
			return true;
		}

		#endregion
	}
}
