// Stand-in for Photon's client peer (ExitGames.Client.Photon.PhotonPeer) and, in its place, the
// Photon server that relays a room's events, here in this process: peers that connect join one
// room; an event one raises reaches each other peer of the room half its own round-trip time plus
// half the other's later (settable RoundTripTime), on that peer's Service(). The server's clock is
// the engine's (Time.time). The first peer in the room is its master client. Each peer joining gets
// an actor number and shows its player name; one leaving tells the others (Leave, with its actor
// number); the room's properties are cleared when it empties.
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public object CustomData;
    }

    public interface IPhotonPeerListener
    {
        void OnEvent(EventData photonEvent);
    }

    public class PhotonPeer
    {
        private static readonly List<PhotonPeer> Room = new List<PhotonPeer>();
        private static int _lastActorNr;
        private readonly Queue<KeyValuePair<int, EventData>> _incoming = new Queue<KeyValuePair<int, EventData>>();
        private readonly IPhotonPeerListener _listener;

        public PhotonPeer(IPhotonPeerListener listener)
        {
            _listener = listener;
        }

        public int RoundTripTime { get; set; }
        public int RoundTripTimeVariance { get; set; }
        public int ServerTimeInMilliSeconds => (int)(Time.time * 1000f);
        public bool IsConnected => Room.Contains(this);
        public bool IsMasterClient => Room.Count > 0 && Room[0] == this;
        public int ActorNr { get; private set; }
        public string PlayerName { get; set; }

        /// <summary>The room's custom properties, shared by its players.</summary>
        public static readonly Hashtable RoomProperties = new Hashtable();

        /// <summary>The room's players in the order they joined; none while not in the room.</summary>
        public List<PhotonPeer> RoomPlayers => IsConnected ? new List<PhotonPeer>(Room) : new List<PhotonPeer>();

        /// <summary>Joins the room; the others get a Join event.</summary>
        public bool Connect()
        {
            if (!IsConnected)
            {
                ActorNr = ++_lastActorNr;
                Room.Add(this);
                OpRaiseEvent(LoadBalancing.EventCode.Join, null);
            }
            return true;
        }

        /// <summary>Leaves the room; the others get a Leave event with this peer's actor number.</summary>
        public void Disconnect()
        {
            OpRaiseEvent(LoadBalancing.EventCode.Leave, ActorNr);
            Room.Remove(this);
            _incoming.Clear();
            if (Room.Count == 0)
            {
                RoomProperties.Clear();
            }
        }

        public bool OpRaiseEvent(byte eventCode, object customEventContent)
        {
            if (!IsConnected)
            {
                return false;
            }
            foreach (PhotonPeer other in Room)
            {
                if (other != this)
                {
                    int arrival = ServerTimeInMilliSeconds + RoundTripTime / 2 + other.RoundTripTime / 2;
                    other._incoming.Enqueue(new KeyValuePair<int, EventData>(arrival, new EventData { Code = eventCode, CustomData = customEventContent }));
                }
            }
            return true;
        }

        /// <summary>Hands the events that have arrived to the listener, in the order they were sent.</summary>
        public void Service()
        {
            while (_incoming.Count > 0 && _incoming.Peek().Key <= ServerTimeInMilliSeconds)
            {
                _listener.OnEvent(_incoming.Dequeue().Value);
            }
        }
    }
}

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingPeer : PhotonPeer
    {
        public LoadBalancingPeer(IPhotonPeerListener listener) : base(listener)
        {
        }
    }

    public static class EventCode
    {
        public const byte Join = 255;
        public const byte Leave = 254;
    }
}
