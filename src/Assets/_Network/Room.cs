using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Assets._Network
{
    /// <summary>
    /// The room the player is in, as the Photon server holds it: its players in the order they
    /// joined, and its properties: a cooperative game (against a team of bots), and bots in the
    /// free slots.
    /// </summary>
    public class Room
    {
        public const string CoopKey = "coop";
        public const string BotsKey = "bots";

        public readonly List<PlayerInfo> Players;

        public Room(PhotonPeer peer)
        {
            Players = peer.RoomPlayers.Select(p => new PlayerInfo { ID = p.ActorNr, Name = p.PlayerName }).ToList();
            IsCoop = true.Equals(PhotonPeer.RoomProperties[CoopKey]);
            HasBots = true.Equals(PhotonPeer.RoomProperties[BotsKey]);
        }

        public bool IsCoop { get; private set; }

        public bool HasBots { get; private set; }
    }
}
