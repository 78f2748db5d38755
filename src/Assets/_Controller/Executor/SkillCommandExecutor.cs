/*
 * Builds SkillParams for one skill according to its targeting type and passes them to the
 * controller's UseSkill. Only the keys that the targeting type needs are read from the data. Any
 * type without a case, None included, leaves the params at their defaults.
 */
using Assets._Common;
using Assets._HUD.Hud;
using ExitGames.Client.Photon;
using System.Collections;
using Assets._Client;
using Assets._Controller.Dispatcher;
using UnityEngine;
using Assets._HeroDataManager;
using Assets._Controllable.Projectiles;
using Assets._Controllable.Effect;
using Assets._Controllable;
using Assets._Controllable.Skills;
using Assets._Network.Codes;
using Assets._Controllable.BasicEntity;

namespace Assets._Controller.Executor
{
    static class SkillCommandExecutor
    {
        public static void ExecuteCommands(Skill skill, HeroMasterController controller, ExitGames.Client.Photon.Hashtable data)
        {
			var skillParams = new SkillParams();
			switch(skill.TargetingType)
			{
			case Skill.TargetType.None:
				break;
			case Skill.TargetType.Entity:
                var targetId = (int) data[(byte) CommandKey.TargetId];
				Entity entity = Singleton<EntityManager>.instance.GetEntity(targetId);
				if(entity != null)
				{
					// The entity's IEntity is stored, not the Entity itself.
					skillParams.targetEntity = entity.IEntity;
				}
				else
				{
                    // After this error the skill is still used, with no target entity set.
                    Debug.LogError("Unable to cast entity targeting skill - no entity for: " + skill.name + " target entity id: " + targetId);
				}
				break;
			case Skill.TargetType.Pos:
				skillParams.targetPosition = (Vector3)data[(byte)CommandKey.Pos];
				break;
			case Skill.TargetType.Line:
				skillParams.startPosition = (Vector3)data[(byte)CommandKey.StartPos];
				skillParams.endPosition = (Vector3)data[(byte)CommandKey.EndPos];
				break;
			case Skill.TargetType.Curve:
				skillParams.points = (Vector3[])data[(byte)CommandKey.PointsArray];
				break;
			}

			// UseSkill is reached for every targeting type, including an entity target that was
			// not found.
			controller.UseSkill(skill,skillParams);
        }
    }
}
