/*
 * Extends the entity sender with the attack target, sent as an entity id and turned back into an
 * entity on receipt.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using ExitGames.Client.Photon;

namespace Assets._Network.Sender.BasicEntity
{
    /// <summary>Adds the attacker's target (its id, -1 for none).</summary>
    public class AttackerSender : EntitySender
    {
        private readonly Attacker _attacker;

        public AttackerSender(Attacker attacker, float sendInterval = 0f) : base(attacker, sendInterval)
        {
            _attacker = attacker;
        }

        /// <summary>
        /// -1 is sent when there is no target.
        /// </summary>
        private int TargetId { get { return _attacker.AttackTarget != null ? _attacker.AttackTarget.Id : -1; } }

        protected override void RecordChanges()
        {
            base.RecordChanges();
            // Recorded only when the id differs from the last known one, so retargeting is sent
            // but holding a target is not.
            OnPropertyChanged(EntityProperty.AttackTarget, TargetId);
        }

        public override void GetAllProperties(Hashtable toSendHashtable)
        {
            base.GetAllProperties(toSendHashtable);
            toSendHashtable[EntityProperty.AttackTarget] = TargetId;
        }

        protected override void Apply(EntityProperty property, object value)
        {
            base.Apply(property, value);
            if (property == EntityProperty.AttackTarget)
            {
                // The received id is looked up in EntityManager and the result becomes the target.
                _attacker.AttackTarget = Singleton<EntityManager>.instance.GetEntity((int)value);
            }
        }
    }
}
