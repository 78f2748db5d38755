/*
 * Drains mana while the hero holds stance 1, and drops the stance when mana runs low or the stance
 * has lasted too long. Dropping it also kills the hero's matching summoned units. Each Activate
 * call in the stance adds 5 lost mana. Outside the stance, Activate records the time, so the
 * stance can last about 10 s past the last call seen outside it.
 */
using System;
using Assets._Communication;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class StandFirmPassive : ScriptableSkill
    {
        /// <summary>
        /// Last time Activate ran while the hero was not in stance 1.
        /// </summary>
        private float lastNonFirmStanceTime;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
        }

        public override bool Activate()
        {
            if (hero.Stance == 1)
            {
                hero.LostMana += 5f;
                // Example: if the last call outside the stance was at 20 s, the stance is dropped
                // on the first call after 30 s.
                if (hero.Mana < 5f || lastNonFirmStanceTime + 10f < Time.time)
                {
                    hero.Stance = 0;

                    // A 10 by 10 square around the hero.
                    var entities = QuadTreeFinder.FindRect(hero.Position.x - 5, hero.Position.z - 5f, 10f, 10f);

                    foreach (Entity entity in entities)
                    {
                        if (entity.EntityTeam == hero.EntityTeam && entity.EntityType == EType.Spawn)
                        {
                            var spawn = entity as ISpawnControllable;
                            if (spawn.SpawnOwner.Id == hero.Id && spawn.EntityName.Contains("Yarpen")
                                && spawn.State != EntityState.Dead)
                            {
                                // A large lost-life value is applied to each matching owned spawn.
                                spawn.Controller.SetLostEntityLife(10000f);
                            }
                        }
                    }
                }
            }
            else
            {
                lastNonFirmStanceTime = Time.time;
            }

            return true;
        }
    }
}
