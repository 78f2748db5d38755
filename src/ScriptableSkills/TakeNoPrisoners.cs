/*
 * Picks the enemy nearest to a chosen point among entities within the skill's range around the
 * hero, slides the hero to it and strikes up to five times at half-second intervals. Activate
 * finds the target and schedules the first Hit. Each Hit either finishes a victim whose life
 * fraction is under the kill limit or deals damage and schedules the next strike. The chain
 * therefore ends on an execute, when strikes run out, or when any stop condition holds.
 */
using System.Collections.Generic;
using UnityEngine;
using Matrix;
using QTree;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class TakeNoPrisoners:ScriptableSkill
	{
		string		dmgStr;
		string		killLimitStr;
		
		Entity victim;
		
		int strikesLeft;
		float strikeInterval = 0.5f;
		
		float dmg;
		float killLimit;
		
		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );
			
			dmgStr = GetScriptableVal(0);
			killLimitStr = GetScriptableVal(1);
		}
		
		#region implemented abstract members of Skill
		
		public override bool Activate ( Vector3 pos ) {
			List<Entity> entityList = QuadTreeFinder.FindCircle ( hero.QuadTreePosition, skillParent.Range );
			// The threshold starts just above the squared range, e.g. a range of 10 gives 110, so
			// candidates up to about 10.49 from the point qualify.
			float nearestRange = skillParent.Range * skillParent.Range * 1.1f;
			Entity target = null;
			foreach ( Entity entity in entityList ) {
				if( entity.EntityTeam == hero.EntityTeam || !entity.IsTargetable || entity.EntityType == EType.Spawn )
					continue;
				// Squared distances avoid a square root, and the comparison stays valid because
				// both sides are squared.
				float dist = (entity.Position - pos).sqrMagnitude;
				if ( dist < nearestRange )
				{
					target = entity;
					nearestRange = dist;
				}
			}
			
			if( target == null ) {
				ShowSkillMessage ( "Theres no target near selected point" );
				return false;
			}
			
			dmg = ScaleToAP ( CalcStr ( dmgStr ) );
			killLimit = CalcStr ( killLimitStr );
			
			victim = target;
			hero.Trans.LookAt ( victim.Position, Vector3.up );
			hero.Controller.SlideToPosition ( victim.Position - hero.Trans.forward * hero.Radius, strikeInterval );
			strikesLeft = 5;
			skillParent.RunFunAfterTime ( new Skill.AfterTimeRunFun ( Hit ), strikeInterval );
			
			return true;
		}
		
		void Hit () {
			// Returning here also ends the chain, because the next Hit is scheduled only further
			// down.
			if ( strikesLeft < 1 || hero.IsStunned || hero.IsSilenced || hero.State == EntityState.Cast || hero.State == EntityState.Dead || hero.IsWorldBaned || !victim.IsTargetable ) {
				return;
			}
			
			strikesLeft --;
			
			hero.Trans.LookAt ( victim.Position, Vector3.up );
			hero.Controller.SlideToPosition ( victim.Position - hero.Trans.forward * hero.Radius, 0.1f );
			
			// Compares the life fraction, e.g. 150 of 1000 life is 0.15. With a kill limit of 0.2
			// the victim takes damage equal to its MaxLife and no further strike is scheduled.
			if ( victim.Life / victim.MaxLife < killLimit ) {
				victim.Controller.HandleHit ( victim.MaxLife, hero, skillParent );
			}
			else {
				// Deals hero damage plus the scaled value, then schedules the next strike.
				victim.Controller.HandleHit ( hero.Damage + dmg, hero, skillParent );
				skillParent.RunFunAfterTime ( new Skill.AfterTimeRunFun ( Hit ), strikeInterval );
			}
			
			hero.SetTemporaryAnimationState ( 1100000, 1f, hero.AttackInterval );
		}
		#endregion
	}
}
