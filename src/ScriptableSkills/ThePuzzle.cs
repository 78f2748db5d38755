/*
 * Places a zone at a point that, for the skill's work time, catches every living mover found
 * within the explosion range, binds it to its position, stuns it and applies a world-bane boost.
 * ResearchInPuzzle reschedules itself every 0.5 seconds and adds newcomers to victims, keyed by
 * Id. Once the end time passes, it removes world bane, damages caught enemies with extra damage
 * per breach stack and heals caught allies by an amount tied to the enemy count. PostInitialize
 * changes WorkTime and Range on the shared skill, and Activate resets victims for each cast.
 */
using System.Collections;
using UnityEngine;
using Matrix;
using QTree;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
	public class ThePuzzle:ScriptableSkill
	{
		/// <summary>
		/// Keyed by entity Id, so a mover is caught only once per cast. The values are the
		/// IMoverControllable objects used at release.
		/// </summary>
		Hashtable victims;
		Vector2 target2DPos;

		float puzzleEndTime;

		string		dmgStr;
		string		dmgPerBreachStr;
		float		dmg;

		int caughtEnemyHeroes;

		EntityBoost puzzleStun;
		EntityBoost worldBane;

		float customDmgScale;
		float customWorkTime;
		float customRange;

		enum UsedFx {
			Puzzle,
			PuzzleEntity,
		}

		public override void Initialize ( string[] commands, Skill skillParent )
		{
			base.Initialize ( commands, skillParent );

			dmgStr = GetScriptableVal(0);
			dmgPerBreachStr = GetScriptableVal(1);

			puzzleStun = new EntityBoost(
				1f,
				false,
				BoostType.Stunned,
				0f,
				hero,
				skillParent
			);
			worldBane = new EntityBoost(
				1f,
				false,
				BoostType.WorldBane,
				0f,
				hero,
				skillParent
			);
		}

		#region implemented abstract members of Skill

		public override void PostInitialize ()
		{
			base.PostInitialize ();

			customDmgScale = CustomizationValue(0) + 1;
			customWorkTime = CustomizationValue(1);
			customRange = CustomizationValue(2);
			this.skillParent.WorkTime += customWorkTime;
			this.skillParent.Range += customRange;
		}

		public override bool Activate ( Vector3 pos )
		{
			Transform fxObject = EffectManager.CreateFxEffect<Transform> (
				this.skillParent.FXEffects[(int)UsedFx.Puzzle],
				Singleton<EffectManager>.instance.trans,
				pos,
				Quaternion.identity
			);

			// The main effect lives for the full work time, including the customization added in
			// PostInitialize.
			fxObject.GetComponent<Autodestroy>().liveTime = skillParent.WorkTime;
			FindAndSetCustomizationForVFX (fxObject);

			target2DPos = new Vector2 (
				pos.x,
				pos.z
			);
			victims = new Hashtable ();

			dmg = CalcStr ( dmgStr );
			dmg = ScaleToAP (dmg) * customDmgScale;

			this.puzzleEndTime = Time.time + skillParent.WorkTime;

			ResearchInPuzzle ();

			return true;
		}

		private void ResearchInPuzzle ()
		{
			if (this.puzzleEndTime < Time.time) {
				ICollection values = victims.Values;
				int enemiesCount = 0;
				foreach (IMoverControllable entity in values) {
					if (entity.EntityTeam != this.hero.EntityTeam) {
						enemiesCount += 1;
					}
				}
				// The count is capped at 3, e.g. 5 caught enemies give 3, so each ally heals 0.2 ×
				// 3 = 60% of MaxLife. With no enemies caught, allies are not healed.
				float allyHealCoef = Mathf.Min (3, enemiesCount);

				foreach (IMoverControllable entity in values) {
					// World bane is removed from every victim, including untargetable ones, before
					// the targetable check.
					entity.Controller.HandleRemoveEntityBoost (worldBane);
					if (entity.IsTargetable) {
						if (entity.EntityTeam != this.hero.EntityTeam) {
							float breachesCount = TheBreach.GetBreachesCount (hero, entity);
							// e.g. base 100 plus 20 per breach with 3 stacks deals 160, and the
							// stacks are then cleared.
							entity.Controller.HandleHit (dmg + CalcStr (dmgPerBreachStr) * breachesCount, hero, skillParent);
							TheBreach.RemoveBreachStacks (hero, entity);
						} else if(enemiesCount > 0) {
							entity.Controller.HandleSupport (
								entity.MaxLife * 0.2f * allyHealCoef,
								hero,
								skillParent
							);
						}
						entity.MoveTargetPosition = entity.Position;
					}
				}
				return;
			}

			// The shared boost objects get the remaining time before each pass, so late arrivals
			// stay stunned only until the puzzle ends.
			puzzleStun.activeTime = puzzleEndTime - Time.time;
			worldBane.activeTime = puzzleEndTime - Time.time;

			List<Entity> entities = QuadTreeFinder.FindCircle (target2DPos, skillParent.ExplosionRange);
			foreach (Entity entity in entities) {
				if (
					entity.IsMover &&
					!victims.ContainsKey (entity.Id) &&
					entity.State != EntityState.Dead
				) {
					IMoverControllable controllable = (entity.Controller.Entity as IMoverControllable);
					victims.Add (entity.Id, controllable);

					controllable.Controller.BindToPos(
						entity.Position,
						0f,
						100,
						this.puzzleEndTime - Time.time
					);

					controllable.Controller.HandleEntityBoost (puzzleStun);
					controllable.Controller.HandleEntityBoost (worldBane);

					Transform fxObject = EffectManager.CreateFxEffect<Transform> (
						this.skillParent.FXEffects[(int)UsedFx.PuzzleEntity],
						Singleton<EffectManager>.instance.trans,
						controllable.Position,
						Quaternion.identity
					);
					var autoDestroy = fxObject.GetOrAddComponent<Autodestroy>();
					autoDestroy.liveTime = this.puzzleEndTime - Time.time;

					if (
						entity.EntityType == EType.Hero &&
						entity.EntityTeam != hero.EntityTeam
					) {
						caughtEnemyHeroes += 1;
					}
				}
			}

			// Only this branch reschedules; the end-time branch returns before reaching it, which
			// stops the loop.
			skillParent.RunFunAfterTime (new Skill.AfterTimeRunFun (ResearchInPuzzle), 0.5f);
		}

		#endregion
	}
}
