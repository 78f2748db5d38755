/*
 * Exposes a minion's lane and current waypoint to the network layer on top of what MoverSender
 * sends. The lane is reported once when the sender is built, and both values go into every full
 * property snapshot.
 */
using Assets._Network.Codes;
using ExitGames.Client.Photon;

namespace Assets._Network.Sender.Minion
{
    internal class MinionSender : Assets._Network.Sender.BasicEntity.MoverSender
    {
        private readonly global::Minion minion;

        public MinionSender(global::Minion entity) : base(entity)
        {
            minion = entity;

            OnPropertyChanged(EntityProperty.Lane, minion.MinionLane);
        }

        public override void GetAllProperties(Hashtable toSendHashtable)
        {
            base.GetAllProperties(toSendHashtable);

            toSendHashtable[EntityProperty.Lane] = minion.MinionLane;
            toSendHashtable[EntityProperty.Waypoint] = minion.CurrentWaypoint;
        }
    }
}
