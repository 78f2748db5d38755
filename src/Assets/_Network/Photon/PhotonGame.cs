using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace Assets._Network.Photon
{
    /// <summary>The game's Photon client: its peer, and the events the peer hands on.</summary>
    public class PhotonGame : IPhotonPeerListener
    {
        public readonly LoadBalancingPeer loadBalancingPeer;

        public event Action<EventData> onEvent;

        public PhotonGame()
        {
            loadBalancingPeer = new LoadBalancingPeer(this);
        }

        public void OnEvent(EventData photonEvent)
        {
            if (onEvent != null)
            {
                onEvent(photonEvent);
            }
        }
    }
}
