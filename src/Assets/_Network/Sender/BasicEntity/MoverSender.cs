/*
 * Extends the attacker sender with the position the mover walks to, so movement goals reach the
 * other players along with the target.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Network.Sender.BasicEntity
{
    /// <summary>Adds where the mover walks to.</summary>
    public class MoverSender : AttackerSender
    {
        private readonly Mover _mover;

        /// <summary>
        /// No interval is passed, so a mover's changes can be taken on every call.
        /// </summary>
        public MoverSender(Mover mover) : base(mover)
        {
            _mover = mover;
        }

        protected override void RecordChanges()
        {
            base.RecordChanges();
            // Compared as a Vector3 by value, so an unchanged target is not sent again.
            OnPropertyChanged(EntityProperty.MoveTarget, _mover.MoveTargetPosition);
        }

        public override void GetAllProperties(Hashtable toSendHashtable)
        {
            base.GetAllProperties(toSendHashtable);
            toSendHashtable[EntityProperty.MoveTarget] = _mover.MoveTargetPosition;
        }

        protected override void Apply(EntityProperty property, object value)
        {
            // The base runs first, so the attacker and entity properties are applied before the
            // move target.
            base.Apply(property, value);
            if (property == EntityProperty.MoveTarget)
            {
                _mover.MoveTargetPosition = (Vector3)value;
            }
        }
    }
}
