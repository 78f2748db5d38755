/*
 * Pushes the hero's own matching summoned units toward a chosen point, then turns all of them onto
 * the first enemy any of them runs into. Activate gathers the living spawns in a square around the
 * hero and starts them sliding. UpdateCheck then polls every 0.1 s, at most five times. It nudges
 * non-hero movers aside and calls RushToTarget on the first hero or non-mover a spawn meets.
 * RushToTarget sends every spawn onto that target, damages buildings, lowers a tower's attack, and
 * against a hero snares it, speeds the caster and arms a one-shot auto-attack bonus. OnAutoAttack
 * and HitTheBuilding run later and read lastTarget and towerDmg, so RushToTarget must have run
 * first.
 */
using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class Charge : ScriptableSkill
    {
        /// <summary>
        /// Spawns collected by the latest Activate and reused by UpdateCheck and RushToTarget; each
        /// activation replaces the list.
        /// </summary>
        private List<IMovingSpawnControllable> movingSpawns;

        /// <summary>
        /// Raw formula strings taken from the command arguments by position; CalcStr evaluates them
        /// only when a hit happens.
        /// </summary>
        private string snareTimeStr;
        private string championDmgStr;
        private string towerDmgStr;
        private string dmgReduceTimeStr;

        /// <summary>
        /// Poll counter for UpdateCheck; with a 0.1 s reschedule and a limit of five, contact
        /// detection lasts about half a second, matching the 0.5 s slide.
        /// </summary>
        private int checks = 0;

        private Vector3 end;
        private EntityBoost snare;
        private EntityBoost speedBoost;
        private EntityBoost towerDebuff;

        private IEntityControllable lastTarget;

        /// <summary>
        /// Computed in RushToTarget and read later by the delayed HitTheBuilding calls.
        /// </summary>
        private float towerDmg;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            // commands must hold at least four entries in this order: snare time, champion damage,
            // tower damage, damage-reduction time.
            snareTimeStr = commands[0];
            championDmgStr = commands[1];
            towerDmgStr = commands[2];
            dmgReduceTimeStr = commands[3];

            // Each boost is built once and reused; activeTime and val are overwritten before every
            // application.
            snare = new EntityBoost(1f, false, BoostType.Snare, 0f, hero, skillParent);
            speedBoost = new EntityBoost(.6f, true, BoostType.MSpeed, 0f, hero, skillParent);
            // val starts at zero and is set at each tower hit to minus a quarter of that tower's
            // damage.
            towerDebuff = new EntityBoost(0f, false, BoostType.Attack, 0f, hero, skillParent);
        }

        public override bool Activate(Vector3 beg, Vector3 end)
        {
            this.end = end;

            // An 8 by 8 square centred on the hero's x/z position.
            var entities = QuadTreeFinder.FindRect(hero.Position.x - 4f, hero.Position.z - 4f, 8f, 8f);

            movingSpawns = new List<IMovingSpawnControllable>();

            foreach (var entity in entities)
            {
                if (entity.EntityTeam == hero.EntityTeam && entity.EntityType == EType.Spawn)
                {
                    var spawn = entity as ISpawnControllable;
                    // Only living spawns owned by this hero whose name contains the fixed marker
                    // string take part.
                    if (spawn.SpawnOwner.Id == hero.Id && spawn.EntityName.Contains("Yarpen")
                        && spawn.State != EntityState.Dead)
                    {
                        movingSpawns.Add(spawn as IMovingSpawnControllable);
                        ((IMovingSpawnControllable)spawn).Controller.SlideToPosition(end, 0.5f);
                        spawn.Trans.LookAt(end, Vector3.up);
                        ((IMovingSpawnControllable)spawn).MoveTargetPosition = end;
                        spawn.State = EntityState.Run;
                    }
                }
            }

            // Reset before the first check so every activation gets five full polls.
            checks = 0;
            UpdateCheck();

            return true;
        }

        private void UpdateCheck()
        {
            checks += 1;
            // Calls 1 to 5 poll, at roughly 0, 0.1, 0.2, 0.3 and 0.4 s; the sixth call stops the
            // chain.
            if (checks > 5)
            {
                return;
            }
            foreach (var spawn in movingSpawns)
            {
                if (spawn.State != EntityState.Dead)
                {
                    // A 2 by 2 square around the spawn acts as its contact area.
                    var entities = QuadTreeFinder.FindRect(spawn.Position.x - 1f, spawn.Position.z - 1f, 2f, 2f);
                    foreach (var entity in entities)
                    {
                        if (entity.EntityTeam != hero.EntityTeam && entity.IsTargetable
                            && entity.State != EntityState.Dead)
                        {
                            // Non-hero movers are pushed 1.5 units along CalculatePushV and the
                            // charge goes on; heroes and non-movers end it.
                            if (entity.IsMover && entity.EntityType != EType.Hero)
                            {
                                var pushV = CalculatePushV(end, entity);
                                ((IMoverControllable)entity).Controller.SlideToPosition(
                                    entity.Position + pushV.normalized * 1.5f, 0.1f);
                            }
                            else
                            {
                                RushToTarget(entity, spawn);
                                // Returning here also skips the reschedule, so the first real
                                // target ends polling.
                                return;
                            }
                            // Only the first valid enemy per spawn is handled in each poll.
                            break;
                        }
                    }
                }
            }
            skillParent.RunFunAfterTime(UpdateCheck, 0.1f);
        }

        private void RushToTarget(IEntityControllable target, IMovingSpawnControllable collidedSpawn)
        {
            // Saved for OnAutoAttack and HitTheBuilding, which run later without a target
            // argument.
            lastTarget = target;

            if (target.IsBuilding)
            {
                towerDmg = CalcStr(towerDmgStr);
                towerDmg = ScaleToAP(towerDmg);
                if (target.EntityType == EType.Tower)
                {
                    var dmgReduceTime = CalcStr(dmgReduceTimeStr);
                    // Example: a tower with Damage 200 gets val -50 for dmgReduceTime.
                    towerDebuff.val = -.25f * ((IAttackerControllable)target).Damage;
                    towerDebuff.activeTime = dmgReduceTime;
                    target.Controller.HandleEntityBoost(towerDebuff);
                }
            }

            foreach (var spawn in movingSpawns)
            {
                if (spawn.State != EntityState.Dead)
                {
                    // Each spawn stops on the target's edge, target.Radius from its centre, along
                    // the line from the spawn.
                    spawn.Controller.SlideToPosition(target.Position +
                        (spawn.Position - target.Position).normalized * target.Radius, 0.2f);
                    spawn.Trans.LookAt(target.Position, Vector3.up);
                    spawn.State = EntityState.Run;
                    spawn.AttackTarget = target;

                    if (target.IsBuilding)
                    {
                        // The colliding spawn hits at once and each other living spawn hits 0.1 to
                        // 0.3 s later, so a building takes towerDmg once per living spawn.
                        if (spawn.Id == collidedSpawn.Id)
                        {
                            target.Controller.HandleHit(towerDmg, hero, skillParent);
                        }
                        else
                        {
                            skillParent.RunFunAfterTime(HitTheBuilding, 0.2f + UnityEngine.Random.Range(-.1f, .1f));
                        }
                    }
                }
            }

            if (target.EntityType == EType.Hero)
            {
                var snareTime = CalcStr(snareTimeStr);
                snare.activeTime = snareTime;
                target.Controller.HandleEntityBoost(snare);

                // The caster's speed boost lasts exactly as long as the snare.
                speedBoost.activeTime = snareTime;
                hero.Controller.HandleEntityBoost(speedBoost);

                ((Hero)hero.LocalEntity).OnAutoAttackRelease += OnAutoAttack;
                skillParent.RunFunAfterTime(FreeAutoAttackEvent, snareTime);
            }
        }

        private void OnAutoAttack(IAttackerControllable attacker, IEntityControllable victim)
        {
            // A blind attack leaves the bonus armed for the next attack.
            if (attacker.IsBlind)
            {
                return;
            }
            var dmg = CalcStr(championDmgStr);
            dmg = ScaleToAP(dmg);
            // Damage goes to lastTarget rather than victim, so any qualifying auto-attack in the
            // window hits the charged hero and ends its snare.
            lastTarget.Controller.HandleHit(dmg, hero, skillParent);
            lastTarget.Controller.HandleRemoveEntityBoost(snare);

            FreeAutoAttackEvent();
        }

        private void FreeAutoAttackEvent()
        {
            ((Hero)hero.LocalEntity).OnAutoAttackRelease -= OnAutoAttack;
        }

        private void HitTheBuilding()
        {
            lastTarget.Controller.HandleHit(towerDmg, hero, skillParent);
        }
    }
}
