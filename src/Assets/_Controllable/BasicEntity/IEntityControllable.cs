/*
 * Gathers the members every entity shares: identity, level and experience, team and type, state
 * and targetability, placement in the scene, life and base defenses, boosts that come from outside
 * effects, and links to its controller and local entity. The mover, attacker and moving-spawn
 * interfaces in this namespace all extend it.
 */
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>What the game's code sees of any entity of the match.</summary>
    public interface IEntityControllable
    {
        int Id { get; }
        bool Inited { get; }
        int Lvl { get; }
        float ExpProgress { get; }
        Texture2D Icon { get; }
        string EntityName { get; }
        Team EntityTeam { get; }
        EType EntityType { get; }
        /// <summary>
        /// Settable from outside: Mover switches it between Run and Idle as it walks.
        /// </summary>
        EntityState State { get; set; }
        bool IsTargetable { get; set; }
        bool IsMover { get; }
        bool IsBuilding { get; }
        Vector3 Position { get; set; }
        Quaternion Rotation { get; }
        Transform Trans { get; }
        float Radius { get; }
        float Life { get; }
        float MaxLife { get; }
        float MaxBaseLife { get; }
        float ArmorBase { get; }
        float MagicResistanceBase { get; }
        Renderer MainRenderer { get; }
        List<EntityBoost> NonEffectBoosts { get; }
        Vector2 QuadTreePosition { get; }
        EntityController Controller { get; }
        Entity LocalEntity { get; }
        /// <summary>
        /// Asks whether other lies within range of this entity.
        /// </summary>
        bool HasInRange(IEntityControllable other, float range);
    }
}
