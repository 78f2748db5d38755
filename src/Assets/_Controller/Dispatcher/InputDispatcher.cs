/*
 * Each public method builds a Hashtable keyed by byte codes holding the action, this hero's id and
 * a rising command index, adds its own arguments, and hands the table straight to
 * HeroCommandExecutor.ExecuteCommands. One dispatcher exists per local hero, and PlayerManager
 * makes a new one whenever the hero changes, so the command index restarts at 1 for each hero.
 * Action and entity type values are narrowed to bytes before they are stored.
 */
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Executor;
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
    /// <summary>
    /// Sends a player's commands for one hero as the tables the game master's executor reads.
    /// Offline the game master is this program, so the command is executed at once.
    /// </summary>
    public class InputDispatcher
    {
        /// <summary>
        /// Id of the hero that every command of this dispatcher names.
        /// </summary>
        private readonly int _entityId;
        /// <summary>
        /// Counts the commands this instance has built; it is pre-incremented, so the first command
        /// carries 1.
        /// </summary>
        private int _commandIndex;

        public InputDispatcher(int entityId)
        {
            _entityId = entityId;
        }

        public void MoveToPositionOnMap(Vector3 position)
        {
            Hashtable data = NewCommand(CommandAction.MoveToPositionOnMap);
            data[(byte)CommandKey.Pos] = position;
            Send(data);
        }

        public void AttackOrFollow(IEntityControllable target)
        {
            Hashtable data = NewCommand(CommandAction.AttackOrFollow);
            // Only the target's id travels; a null target throws here, before anything is sent.
            data[(byte)CommandKey.TargetId] = target.Id;
            Send(data);
        }

        public void AttackNextTarget(EType type)
        {
            Hashtable data = NewCommand(CommandAction.AttackNextTarget);
            data[(byte)CommandKey.TargetEntityType] = (byte)type;
            Send(data);
        }

        public void AttackNextTargetInDirection(EType type, float angle)
        {
            Hashtable data = NewCommand(CommandAction.AttackNextTargetInDirection);
            data[(byte)CommandKey.TargetEntityType] = (byte)type;
            // The angle goes in as given, next to the entity type to look for.
            data[(byte)CommandKey.Angle] = angle;
            Send(data);
        }

        public void UseSkill(int slot, SkillParams skillParams)
        {
            Hashtable data = NewCommand(CommandAction.UseSkill);
            // The slot number is stored under the SkillId key.
            data[(byte)CommandKey.SkillId] = slot;
            AddSkillParams(data, skillParams);
            Send(data);
        }

        public void IncreaseSkillLvl(int slot)
        {
            Hashtable data = NewCommand(CommandAction.IncreaseSkillLvl);
            // The slot number, not a level value, is stored under the SkillLevel key.
            data[(byte)CommandKey.SkillLevel] = slot;
            Send(data);
        }

        public void BuyItem(Id itemId, int vendorId)
        {
            Hashtable data = NewCommand(CommandAction.BuyItem);
            // Shop commands use the controller key set for their arguments, alongside the common
            // keys from NewCommand.
            data[(byte)CommandControllerKey.VendorId] = vendorId;
            data[(byte)CommandControllerKey.ItemId] = itemId.Value;
            Send(data);
        }

        public void UseItem(Id itemId, int slot, SkillParams skillParams)
        {
            Hashtable data = NewCommand(CommandAction.UseItem);
            data[(byte)CommandControllerKey.ItemId] = itemId.Value;
            // Both the item id's Value and its slot are sent, followed by the skill parameters.
            data[(byte)CommandControllerKey.ItemSlot] = slot;
            AddSkillParams(data, skillParams);
            Send(data);
        }

        public void Teleport()
        {
            // Carries only the action, the hero id and the command index.
            Send(NewCommand(CommandAction.Teleport));
        }

        public void MoveJoystick(Vector2 direction, bool pressed)
        {
            Hashtable data = NewCommand(CommandAction.MoveJoystick);
            // The raw stick vector and whether the stick is held both travel with the command.
            data[(byte)CommandControllerKey.Direction] = direction;
            data[(byte)CommandControllerKey.JoystickPressed] = pressed;
            Send(data);
        }

        public void ClearSkillQueue()
        {
            // Sent as the RemoveSkillInQueue action with no arguments.
            Send(NewCommand(CommandAction.RemoveSkillInQueue));
        }

        private Hashtable NewCommand(CommandAction action)
        {
            var data = new Hashtable();
            data[(byte)CommandKey.Action] = (byte)action;
            data[(byte)CommandKey.EntityId] = _entityId;
            // Pre-increment: the first command of a dispatcher carries 1, the second 2, and so on.
            data[(byte)CommandControllerKey.CommandIndex] = ++_commandIndex;
            return data;
        }

        private static void AddSkillParams(Hashtable data, SkillParams skillParams)
        {
            // A skill with no target entity sends no TargetId key at all.
            if (skillParams.targetEntity != null)
            {
                data[(byte)CommandKey.TargetId] = skillParams.targetEntity.Id;
            }
            // The three positions are always written, whatever their values, while points is
            // written only when present.
            data[(byte)CommandKey.Pos] = skillParams.targetPosition;
            data[(byte)CommandKey.StartPos] = skillParams.startPosition;
            data[(byte)CommandKey.EndPos] = skillParams.endPosition;
            if (skillParams.points != null)
            {
                data[(byte)CommandKey.PointsArray] = skillParams.points;
            }
        }

        private static void Send(Hashtable data)
        {
            // Every command of this class takes this one path; the null second argument is passed
            // to the executor as it stands.
            HeroCommandExecutor.ExecuteCommands(data, null);
        }
    }
}
