/*
 * The hero's side of attacker and mover for the game's code: combat and mana stats, the status
 * flags that block actions, respawn timing, wallet, inventory and score. It also gives skills by
 * slot, uses them, works out the damage of a hit and plays a timed animation state. A hero's
 * per-hero random generator and its death event come through it too.
 */
using System;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using Assets._Controller.Dispatcher;
using UnityEngine;

/// <summary>What the game's code sees of a hero.</summary>
public interface IHeroControllable : IAttackerControllable, IMoverControllable
{
    float AbilityPower { get; }
    float DamageBase { get; }
    float AttackInterval { get; }
    float Mana { get; }
    float MaxMana { get; }
    float LostMana { get; set; }
    int Stance { get; set; }
    bool IsStunned { get; }
    bool IsWorldBaned { get; }
    bool IsForcedToMove { get; }
    bool IsSilenced { get; }
    bool IsNegativeSilenced { get; }
    bool IsCastingBlockedByBoostsOrDeath { get; }
    bool CanTeleport { get; }
    Vector3 DirectionOfJoy { get; }
    Vector3 FixedPosition { get; set; }
    float RespawnInterval { get; set; }
    float TimeLeftToRespawn { get; }
    bool IsManualRespawning { get; set; }
    IWallet Wallet { get; }
    IInventory<ISlot<IBaseItem>> Inventory { get; }
    string CharacterName { get; }
    EnergyType SkillEnergyType { get; }
    bool IsControlledByLocalInput { get; }
    Vector3 ShootStartPosition { get; }
    Score Score { get; }
    /// <summary>
    /// Written in full because UnityEngine, also in use here, has its own Random type.
    /// </summary>
    System.Random RandomGenerator { get; }
    event Action<IEntityControllable> onDeath;
    Skill GetSkill(int slot);
    void UseSkill(Skill skill, SkillParams skillParams, bool force);
    float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill);
    void SetTemporaryAnimationState(int animId, float speed, float duration);
}
