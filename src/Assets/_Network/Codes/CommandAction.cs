/*
 * Stored as one byte; the values run 0 to 11 in declared order with None as 0, so reordering
 * changes what is sent.
 */
namespace Assets._Network.Codes
{
    /// <summary>What a hero command asks for.</summary>
    public enum CommandAction : byte
    {
        None,
        MoveToPositionOnMap,
        AttackOrFollow,
        AttackNextTarget,
        AttackNextTargetInDirection,
        UseSkill,
        IncreaseSkillLvl,
        BuyItem,
        UseItem,
        Teleport,
        MoveJoystick,
        RemoveSkillInQueue
    }
}
