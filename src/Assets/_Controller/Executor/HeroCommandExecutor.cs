/*
 * Turns a received Photon hashtable command into a call on a hero's controller. ExecuteCommands
 * reads the action byte first. It then looks up the entity and its HeroMasterController through
 * the EntityManager singleton and switches on the action, reading only the keys that action needs.
 * Skill use is handed to SkillCommandExecutor. Item use gets its targeting data from GetSkillData,
 * which reads whichever optional keys are present. An action with no matching case falls through
 * the switch and does nothing.
 */
using System;
using System.Collections;
using Assets._Client;
using Assets._Client.Manager;
using Assets._Common;
using Assets._Controller.Dispatcher;
using Assets._Controllable.BasicEntity;
using Assets._Debug;
using Assets._Handlers;
using Assets._HUD.RoomManager;
using Assets._Network.Codes;
using Exit_Games.DemoHbpNoLobby;
using UnityEngine;
using ConnectionState = Exit_Games.DemoHbpNoLobby.ConnectionState;

namespace Assets._Controller.Executor
{
    class HeroCommandExecutor
    {
        /// <summary>
        /// Per-action values are read with direct casts, so a value stored with a different type
        /// throws instead of being skipped; only GetSkillData checks whether a key exists before
        /// reading it.
        /// </summary>
        public static void ExecuteCommands(ExitGames.Client.Photon.Hashtable data, IPlayer player)
        {
            var action = (CommandAction) (byte) data[(byte) CommandKey.Action];

            // None returns before any lookup, so a None command needs no entity id or command
            // index.
            if (action == CommandAction.None)
                return;

            var entityId = (int) data[(byte) CommandKey.EntityId];
            var commandIndex = (int) data[(byte) CommandControllerKey.CommandIndex];

            // A null lookup passes through the cast and is caught by the check below; a non-null
            // entity must implement IHeroControllable or the cast throws.
            var entity = (IHeroControllable)Singleton<EntityManager>.instance.GetEntity(entityId);

            if (entity == null)
            {
                // player may be null, so it is replaced by an empty string in the log text.
                Debug.LogError("[HeroCommandExecutor]No entity " + entityId + " player " + (player ?? (object)string.Empty));
                return;
            }

            // The controller is cast to HeroMasterController because every case below calls
            // members of that type.
            var controller = (HeroMasterController) entity.Controller;

            if (controller == null)
            {
                Debug.LogError("[HeroCommandExecutor]No controller " + entityId);
                return;
            }

            switch (action)
            {
                case CommandAction.MoveToPositionOnMap:
                {
                    var position = (Vector3)data[(byte)CommandKey.Pos];
                    controller.MoveToPositionOnMap(position);
                }
                    break;
                case CommandAction.AttackOrFollow:
                {
                    var targetId = (int) data[(byte) CommandKey.TargetId];
                    // The target is not checked here, so AttackOrFollow may receive null when the
                    // id matches no entity.
                    var target = Singleton<EntityManager>.instance.GetEntity(targetId);
                    controller.AttackOrFollow(target);
                }
                    break;
                case CommandAction.AttackNextTarget:
                {
                    var type = (EType)(byte)data[(byte)CommandKey.TargetEntityType];
                    // A null angle means no direction; the next case passes the received angle
                    // instead.
                    controller.AttackNextTarget(type, null);
                }
                    break;
                case CommandAction.AttackNextTargetInDirection:
                {
                    var typeTarget = (EType)(byte)data[(byte)CommandKey.TargetEntityType];
                    var directionAngle = (float) data[(byte)CommandKey.Angle];
                    controller.AttackNextTarget(typeTarget, directionAngle);
                }
                    break;
                case CommandAction.UseSkill:
                {
                    var skillId = (int) data[(byte)CommandKey.SkillId];
                    // An id of -1 is rejected and the whole method returns without touching the
                    // controller.
                    if (skillId == -1)
                    {
                        DebugManager.LogError("OneTimeSkill detected");
                        return;
                    }
                    var skill = entity.GetSkill(skillId);

                    SkillCommandExecutor.ExecuteCommands(skill, controller, data);
                }
                    break;
                case CommandAction.IncreaseSkillLvl:
                {
                    // The value stored under the SkillLevel key is passed to IncreaseSkillLvl as
                    // the skill id.
                    var skillId = (int)data[(byte)CommandKey.SkillLevel];
                    controller.IncreaseSkillLvl(skillId);
                }
                    break;
                case CommandAction.BuyItem:
                {
                    int vendorId = (int)data[(byte)CommandControllerKey.VendorId];

                    string sid = (string)data[(byte)CommandControllerKey.ItemId];
                    Id itemId = new Id(sid);

                    Entity vendorEntity = Singleton<EntityManager>.instance.GetEntity(vendorId);
                    VendorEntity vendor = vendorEntity as VendorEntity;
                    // A missing or non-vendor entity is only logged; BuyItem is still called, with
                    // a null vendor.
                    if (vendor == null)
                    {
                        DebugManager.LogError("Buy Item, vendor == NULL, id: " + vendorId + " type: " + (vendorEntity == null ? "none" : vendorEntity.EntityType.ToString()));
                    }

                    controller.BuyItem(itemId, vendor);
                }
                    break;
                case CommandAction.UseItem:
                    {
                        string sid = (string)data[(byte)CommandControllerKey.ItemId];
                        Id itemId = new Id(sid);
                        int slot = (int)data[(byte)CommandControllerKey.ItemSlot];
                        // Unlike UseSkill, item use does not depend on a targeting type; every
                        // optional target key found in the data is forwarded.
                        controller.UseItem(itemId, slot, GetSkillData(data));
                    }
                    break;
                case CommandAction.Teleport:
                {
                    // A teleport request is dropped silently when the entity reports it cannot
                    // teleport.
                    if (entity.CanTeleport)
                        controller.Teleport();
                }
                    break;
                case CommandAction.MoveJoystick:
                {
                    Vector2 joystickDirection = (Vector2)data[(byte)CommandControllerKey.Direction];
                    // The current direction is copied so its y component is kept, while joystick x
                    // maps to world x and joystick y to world z. For example, input (0.5, -1) with
                    // a current y of 0.2 gives (0.5, 0.2, -1).
                    Vector3 curDir = entity.DirectionOfJoy;
                    curDir.x = joystickDirection.x;
                    curDir.z = joystickDirection.y;

                    bool isPressed = (bool) data[(byte)CommandControllerKey.JoystickPressed];
                    // Releasing the joystick sends a zero vector, whatever direction was received.
                    controller.MoveInDirection(isPressed ? curDir : Vector3.zero);
                }
                    break;
                case CommandAction.RemoveSkillInQueue:
                {
                    // This action reads no further keys from the data.
                    controller.ClearSkillQueue();
                }
                    break;
            }
        }
			
		/// <summary>
		/// Each SkillParams field is set only when its key is present; absent keys leave the field
		/// at its default. targetEntity holds the Entity returned by the lookup, which is null when
		/// the id matches none.
		/// </summary>
		protected static SkillParams GetSkillData(ExitGames.Client.Photon.Hashtable data)
		{
			var result = new SkillParams();

            if (data.Contains((byte)CommandKey.TargetId))
			{
				result.targetEntity = Singleton<EntityManager>.instance.GetEntity((int) data[(byte) CommandKey.TargetId]);
			}

			if (data.Contains((byte)CommandKey.Pos))
			{
				result.targetPosition = (Vector3)data[(byte)CommandKey.Pos];
			}

			if(data.Contains((byte)CommandKey.StartPos))
			{
				result.startPosition = (Vector3)data[(byte)CommandKey.StartPos];
			}

			if(data.Contains((byte)CommandKey.EndPos))
			{
				result.endPosition = (Vector3)data[(byte)CommandKey.EndPos];
			}

			if(data.Contains((byte)CommandKey.PointsArray))
			{
				result.points = (Vector3[])data[(byte)CommandKey.PointsArray];
			}

			return result;
		}
    }
}
