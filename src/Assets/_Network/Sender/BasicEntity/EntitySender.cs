/*
 * Syncs an entity's position, lost life, state and active flag between players. TakeChanges,
 * called by the network layer, compares current values with _known and returns only what differs,
 * at most once per send interval. GetAllProperties writes every value for a full snapshot.
 * UpdateProperties takes received values, stores them in _known and applies them through Apply.
 * Subclasses extend RecordChanges, GetAllProperties and Apply to add their own properties, calling
 * the base first.
 */
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Network.Sender.BasicEntity
{
    /// <summary>
    /// Records the changes of an entity's properties for the network layer to send (at most every
    /// sendInterval seconds), gives the full table for a player who joins, and applies the tables
    /// received for the entity without recording them again.
    /// </summary>
    public class EntitySender
    {
        private readonly Entity _entity;
        private readonly float _sendInterval;
        /// <summary>
        /// Last value sent or received for each property; what the entity holds is compared with
        /// this.
        /// </summary>
        private readonly Hashtable _known = new Hashtable();
        private float _nextSendTime;
        /// <summary>
        /// Changes waiting to be taken; TakeChanges replaces it with a new table, and HeroSender
        /// adds nested tables to it.
        /// </summary>
        internal Hashtable modified = new Hashtable();

        public EntitySender(Entity entity, float sendInterval = 0f)
        {
            _entity = entity;
            _sendInterval = sendInterval;
        }

        public Entity Entity { get { return _entity; } }

        protected void OnPropertyChanged(EntityProperty property, object value, bool force = false)
        {
            // Static Equals compares boxed values by value, so an equal Vector3 is not recorded
            // again; force records even an unchanged value.
            if (force || !Equals(_known[property], value))
            {
                _known[property] = value;
                modified[property] = value;
            }
        }

        protected virtual void RecordChanges()
        {
            OnPropertyChanged(EntityProperty.Position, _entity.Position);
            OnPropertyChanged(EntityProperty.LostLife, _entity.LostLife);
            OnPropertyChanged(EntityProperty.State, _entity.State);
            OnPropertyChanged(EntityProperty.Active, _entity.Active);
        }

        /// <summary>The changes since the last call, or null before the send interval has passed.</summary>
        internal Hashtable TakeChanges()
        {
            // With sendInterval 0.5, a call at 10.0 moves the next send to 10.5 and a call at 10.3
            // returns null; with interval 0 every call returns a table, maybe an empty one.
            if (Time.time < _nextSendTime)
            {
                return null;
            }
            _nextSendTime = Time.time + _sendInterval;
            RecordChanges();
            // The full table is handed over and a new one started, so later changes never alter a
            // table already returned.
            Hashtable changes = modified;
            modified = new Hashtable();
            return changes;
        }

        /// <summary>
        /// Writes current values without touching _known or modified, so a snapshot never affects
        /// the next change set.
        /// </summary>
        public virtual void GetAllProperties(Hashtable toSendHashtable)
        {
            toSendHashtable[EntityProperty.Position] = _entity.Position;
            toSendHashtable[EntityProperty.LostLife] = _entity.LostLife;
            toSendHashtable[EntityProperty.State] = _entity.State;
            toSendHashtable[EntityProperty.Active] = _entity.Active;
        }

        /// <summary>The entity is used again: everything is sent anew.</summary>
        public virtual void Reactivate()
        {
            // With _known empty, every non-null value differs from it, so the next TakeChanges
            // records all properties again.
            _known.Clear();
        }

        public void UpdateProperties(Hashtable properties)
        {
            foreach (KeyValuePair<object, object> property in properties)
            {
                // Stored as known first, so the next RecordChanges does not send the received
                // value back as a local change.
                _known[property.Key] = property.Value;
                // Every received key must be an EntityProperty.
                Apply((EntityProperty)property.Key, property.Value);
            }
        }

        /// <summary>
        /// Each value must have the type its cast expects; properties not listed here are left to
        /// the overrides.
        /// </summary>
        protected virtual void Apply(EntityProperty property, object value)
        {
            switch (property)
            {
                case EntityProperty.Position:
                    _entity.Position = (Vector3)value;
                    break;
                case EntityProperty.LostLife:
                    _entity.LostLife = (float)value;
                    break;
                case EntityProperty.State:
                    _entity.State = (EntityState)value;
                    break;
                case EntityProperty.Active:
                    _entity.Active = (bool)value;
                    break;
                case EntityProperty.Scale:
                    _entity.transform.localScale = (Vector3)value;
                    break;
                case EntityProperty.LookAtPosition:
                    _entity.transform.LookAt((Vector3)value);
                    break;
                // OwnerID and Commands need the entity to be an ISpawnControllable, and Lane and
                // Waypoint a Minion; otherwise the cast throws.
                case EntityProperty.OwnerID:
                    ((ISpawnControllable)_entity).SpawnOwner = Singleton<EntityManager>.instance.GetEntity((int)value);
                    break;
                case EntityProperty.Commands:
                    ((ISpawnControllable)_entity).Commands = (string[])value;
                    break;
                case EntityProperty.Lane:
                    ((global::Minion)_entity).MinionLane = (int)value;
                    break;
                case EntityProperty.Waypoint:
                    ((global::Minion)_entity).CurrentWaypoint = (int)value;
                    break;
            }
        }
    }
}
