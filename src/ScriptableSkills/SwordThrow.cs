/*
 * Throws a projectile that damages, slows and lowers the armor of the first enemy hero it hits,
 * then lets a later auto-attack on that hero deal a second hit within 5 seconds. Activate only
 * prepares the damage values and clears the victim. The hit logic runs in OnBulletHit, which
 * subscribes OnAutoAttack to the hero's auto-attack event, and OnAutoAttack unsubscribes itself
 * once the window lapses or either side dies. Separately, PostInitialize applies customization and
 * hooks the hero's incoming hits, so that while attacking or idle the hero may strike back at a
 * nearby attacker.
 */
using UnityEngine;
using Matrix;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class SwordThrow:ScriptableSkill
	{
		string		dmgStr;
		string		dmg2Str;
		string		armorReduceStr;

		Vector3 	beg;
		Vector3 	end;

		float dmg;
		float dmg2;
		EntityBoost armorReduce;
		EntityBoost cripple;
		EntityBoost bleed;
		EntityBoost rangeReduce;

		/// <summary>
		/// Non-null only between the first hit and the follow-up hit. It also stops later bullet
		/// hits from choosing a second victim.
		/// </summary>
		IHeroControllable victim;

		float customDmg;
		float customArmDebuffUptime;
		float customRange;

		float checkEndTime;

		enum UsedFX {
			Blood,
			PulloutBlood,
		}

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );
			
			dmgStr = GetScriptableVal(0);
			dmg2Str = GetScriptableVal(1);
			armorReduceStr = GetScriptableVal(2);
			armorReduce = new EntityBoost(0f, false, BoostType.Armor, 5f, hero, skillParent);
			cripple = new EntityBoost(0f, false, BoostType.MSpeed, 3f, hero, skillParent);
			bleed = new EntityBoost(1f, false, BoostType.Bleeding, 3f, hero, skillParent);
		}

		private void InitCustomization () 
		{
			customDmg = CustomizationValue ( 0 ) + 1;
			customArmDebuffUptime = CustomizationValue( 1 );
			customRange = CustomizationValue( 2 );
			// Range and armor-debuff duration are changed on shared objects, so this must run
			// once; a second call would add the customization again.
			skillParent.Range += customRange;
			armorReduce.activeTime += customArmDebuffUptime;
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate ( Vector3 beg, Vector3 end ) {
			this.beg = beg;
			this.end = end;
			
			dmg = ScaleToAP ( CalcStr ( dmgStr ) ) * customDmg;
			dmg2 = ScaleToAP ( CalcStr ( dmg2Str ) ) * customDmg;
			// Negated so the armor boost subtracts, e.g. an expression of 10 gives -10 armor.
			armorReduce.val = -CalcStr(armorReduceStr);
			victim = null;

			return true;
		}

		public override void OnBulletHit (Assets._Controllable.BasicEntity.IEntityControllable target)
		{
			base.OnBulletHit (target);

			// Only the first enemy hero hit per activation is affected. Allies, non-heroes and
			// later hits are ignored until Activate resets victim.
			if (victim == null && target.EntityType == EType.Hero && target.EntityTeam != hero.EntityTeam) {
				victim = (target as IHeroControllable);
				target.Controller.HandleHit (dmg, hero, skillParent);
				// Halves the victim's base movement speed, e.g. a base of 350 gives -175.
				cripple.val = -0.5f * victim.MoveSpeedBaseValue;
				victim.Controller.HandleEntityBoost(cripple);
				victim.Controller.HandleEntityBoost(armorReduce);
				checkEndTime = Time.time + 5f;

				EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects[(int)UsedFX.Blood], Singleton<EffectManager>.instance.trans, target.Position, Quaternion.identity );

				if (lastBullet) {
					lastBullet.ForceExplode ();
				}

				Hero heroEntity = hero.LocalEntity as Hero;
				// Removing before adding keeps a single subscription when the sword hits on
				// successive casts.
				heroEntity.OnAutoAttackRelease -= OnAutoAttack;
				heroEntity.OnAutoAttackRelease += OnAutoAttack;
			}
		}

		private void OnAutoAttack (IAttackerControllable attacker, IEntityControllable target)
		{
			// Stale calls remove the subscription here, so the handler stays attached until the
			// first auto-attack after the window ends.
			if (this.checkEndTime < Time.time || this.hero.State == EntityState.Dead || victim == null || victim.State == EntityState.Dead) {
				(hero.LocalEntity as Hero).OnAutoAttackRelease -= OnAutoAttack;
				return;
			}
			if (victim.Id != target.Id) {
				return;
			}

			// The follow-up requires the hero to be free to act and the victim to pass HasInRange
			// with 2. Clearing victim afterwards makes it fire only once.
			if (!this.hero.IsStunned && !this.hero.IsWorldBaned && victim.IsTargetable && hero.HasInRange(victim, 2f)) {
				hero.Trans.LookAt (victim.Position, Vector3.up);
				victim.Controller.HandleHit (dmg2, hero, skillParent);
				EffectManager.CreateFxEffect <Transform> ( skillParent.FXEffects[(int)UsedFX.PulloutBlood], Singleton<EffectManager>.instance.trans, victim.Position, Quaternion.identity );
				victim = null;
			}
		}

		public override void PostInitialize ()
		{
			InitCustomization();
			hero.Controller.onHandleHit += OnHandleHit;
		}
		void OnHandleHit (float dmg, IAttackerControllable attacker, Skill skill)
		{
			if(hero.State == EntityState.Attack || hero.State == EntityState.Idle)
			{
				// Allies, non-movers, untargetable attackers and hits of 5 damage or less never
				// trigger the counter, and a passing hit also needs a Next(0, 100) roll below 25.
				if (attacker.EntityTeam != hero.EntityTeam && dmg > 5f && attacker.IsTargetable && attacker.IsMover && hero.HasInRange(attacker, 2f) && this.hero.RandomGenerator.Next(0, 100) < 25){
					hero.Trans.LookAt(attacker.Position, Vector3.up);
					attacker.Controller.HandleHit(this.hero.Damage, this.hero, skillParent);
					hero.SetTemporaryAnimationState(1000000, 1f,hero.AttackInterval);
				}
			}

		}
		#endregion
	}
}
