/*
 * Tracks connection quality from packet timing and grades it into a ConnectionQuality status.
 * UpdateStats receives the server timestamp of each packet and takes at most one lag sample per
 * frame. It also nudges NetworkManager's interpolation delay toward a target, and every 30 samples
 * it computes the mean lag and jitter, sets Status and picks a new target. Update is meant to be
 * polled: it downgrades Status when packets stop or reachability is lost, and it tracks
 * reachability changes. Status and NetworkType raise their events only when the value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Network.Codes;
using Assets._Network.Photon;
using UnityEngine;
using Debug = Assets._Debug.DebugManager;

namespace Assets._Network.Tools
{
    [Serializable]
    public class ConnectionQualityAssesment
    {
        private const int DisconnectWarningTimeoutInSeconds = 2;
        private const int FinalDisconnectTimeoutInSeconds = 60;

        /// <summary>
        /// Running totals for the current 30-sample window, reset each time the window is
        /// evaluated.
        /// </summary>
        private int _totalLagInLastSession = 0;
        private int _measurementsCountInLastSession = 0;
		
		private List<int> _measurementsInLastSession = new List<int>();
        private double _lastPacketLocalTime;
        /// <summary>
        /// Target interpolation delay in milliseconds. It starts equal to the current delay, so
        /// nothing is adjusted before the first window completes.
        /// </summary>
        private int newInterpolationLag = NetworkManager.InterpolationTimeLagInMilliseconds;

        public ConnectionQualityAssesment()
        {
            this.Lag = 0;
            this.Jitter = 0;
            this._status = ConnectionQuality.Disconnected;
        }

        public event StatusChangedEvent StatusChanged;

        public event ConnectionChangedEvent ConnectionChanged;

        public void Update()
        {
            // Milliseconds since UpdateStats last saw a packet; before any packet arrives, this is
            // measured from a local time of zero.
            int timeSinceLastPacket = (int)((NetworkManager.CurrentTime - this._lastPacketLocalTime) * 1000);

            // After 60 s without packets, or with no network at all, the link is Disconnected and
            // the reachability check below is skipped. After 2 s it is Interrupted. Only a
            // completed window in UpdateStats raises Status again.
            if (timeSinceLastPacket > FinalDisconnectTimeoutInSeconds * 1000 ||
                Application.internetReachability == NetworkReachability.NotReachable)
            {
                this.Status = ConnectionQuality.Disconnected;
                return;
            }
            else if (timeSinceLastPacket > DisconnectWarningTimeoutInSeconds * 1000)
            {
                this.Status = ConnectionQuality.Interrupted;
            }

            if (Application.internetReachability != this.NetworkType)
            {
                this.NetworkType = Application.internetReachability;
            }
        }

        public PhotonGame photonInstance;

        public void UpdateStats(int lastPacketServerTime)
        {
            // Every packet refreshes the arrival time that Update uses, including packets that
            // yield no lag sample.
            this._lastPacketLocalTime = NetworkManager.CurrentTime;

            if (lastUpdateFrameCount == Time.frameCount)
            {
                return;
            }

            lastUpdateFrameCount = Time.frameCount;

            // The lag is the current server time minus the packet's server timestamp; negative
            // results are discarded.
            var lag = Singleton<NetworkManager>.instance.ServerTimeInMilliSeconds - lastPacketServerTime;

            if (lag < 0)
            {
                return;
            }

            _measurementsInLastSession.Add(lag);
            _totalLagInLastSession += lag;
            _measurementsCountInLastSession++;

            // Moves the live delay in steps: up 32 ms when the target is more than 18 ms above it,
            // down 24 ms when the target is more than 40 ms below it, and not at all under
            // forceLerp. Example: with a target of 150 and a delay of 100, the delay goes to 132
            // and stops, since 150 is not above 132 + 18.
            if (newInterpolationLag > NetworkManager.InterpolationTimeLagInMilliseconds + 18)
            {
                if (!NetworkManager.forceLerp)
                {
                    NetworkManager.InterpolationTimeLagInMilliseconds += 32;
                }
            }
            else
            {
                if (newInterpolationLag + 40 < NetworkManager.InterpolationTimeLagInMilliseconds)
                {
                    if (!NetworkManager.forceLerp)
                    {
                        NetworkManager.InterpolationTimeLagInMilliseconds -= 24;
                    }
                }
            }
            

            if (_measurementsCountInLastSession < 30)
            {
                return;
            }

            int mean = _totalLagInLastSession/_measurementsCountInLastSession;
            int sum;
            try
            {
                // Sums the squared deviations from the mean. Enumerable.Sum over ints throws
                // OverflowException on overflow, and the catch then uses 1,000,000 instead.
                sum = _measurementsInLastSession.Select(i => (i - mean)).Select(deviation => deviation*deviation).Sum();
            }
            catch (Exception)
            {
                sum = 1000000;
            }

            this.Lag = mean;
            // Population standard deviation. Samples 40, 60, 40 and 60 give a mean of 50, a sum of
            // 400 and a jitter of sqrt(100) = 10.
            this.Jitter = (int) Mathf.Sqrt((float) sum/(float) _measurementsCountInLastSession);

            // Checked from worst to best; the Weak branch also fires when jitter is above 60.
            if (this.Lag > FinalDisconnectTimeoutInSeconds*1000) // - 60 seconds
            {
                this.Status = ConnectionQuality.Disconnected;
            }
            else if (this.Lag > DisconnectWarningTimeoutInSeconds*1000) // 2 seconds
            {
                this.Status = ConnectionQuality.Interrupted;
            }
            else if (this.Lag > 160 || this.Jitter > FinalDisconnectTimeoutInSeconds)
            {
                this.Status = ConnectionQuality.Weak;
            }
            else if (this.Lag > 50) // 50 ms
            {
                this.Status = ConnectionQuality.Good;
            }
            else
            {
                this.Status = ConnectionQuality.Excellent;
            }

            // The new target is 100 + mean lag + jitter, kept within 67..800 ms; for example, a
            // lag of 40 and a jitter of 10 give 150.
            newInterpolationLag = Mathf.Clamp(100 + Lag + this.Jitter, 67, 800);
            this._totalLagInLastSession = 0;
            this._measurementsCountInLastSession = 0;
            this._measurementsInLastSession.Clear();
        }

		private int _lag;
        public int Lag
        {
            get
            {
                if (this._lag != 0)
                {
                    return this._lag;
                }

                // A stored lag of zero falls back to half the Photon peer's round-trip time, or to
                // 0 when there is no peer.
                return photonInstance != null ? photonInstance.loadBalancingPeer.RoundTripTime/2 : 0;
            }
            private set { this._lag = value; }
        } 

        private int _jitter;

        public int Jitter
        {
            get
            {
                if (this._jitter != 0)
                {
                    return this._jitter;
                }

                // Jitter uses the same fallback, with the peer's round-trip-time variance.
                return photonInstance != null ? photonInstance.loadBalancingPeer.RoundTripTimeVariance : 0;
            }
            private set { this._jitter = value; }
        } 

        private ConnectionQuality _status;

        public ConnectionQuality Status
        {
            get { return this._status; }
            private set
            {
                if (this._status != value)
                {
                    var prevStatus = this._status;
                    this._status = value;
                    this.OnStatusChanged(this._status, prevStatus);
                }
                else
                {
                    this._status = value;
                }
            }
        }

        protected virtual void OnStatusChanged(ConnectionQuality status, ConnectionQuality prevStatus)
        {
            var handler = this.StatusChanged;
            if (handler != null)
            {
                handler(status, prevStatus);
            }
        }

        private NetworkReachability _networkType;

        public NetworkReachability NetworkType
        {
            get { return this._networkType; }
            set
            {
                if (this._networkType != value)
                {
                    NetworkReachability prevValue = this._networkType;
                    this._networkType = value;
                    this.OnNetworkTypeChanged(this._networkType, prevValue);
                    this._networkType = value;
                }
            }
        }

        protected virtual void OnNetworkTypeChanged(NetworkReachability networkType, NetworkReachability prevNetworkType)
        {
            var handler = ConnectionChanged;
            if (handler != null)
            {
                handler(networkType, prevNetworkType);
            }
        }

        public string Stats
        {
            get
            {
                // lerp is the interpolation delay minus the lag; each number is padded to three
                // digits.
                return string.Format(
                    "lag/lerp/jitter: {0:000}/{1:000}/{2:000}", this.Lag,
                    NetworkManager.InterpolationTimeLagInMilliseconds - this.Lag, this.Jitter);
            }
        }

        private int lastUpdateFrameCount = 0;
        public BufferState Buffer { get; set; }
        

        public delegate void ConnectionChangedEvent(NetworkReachability networkType, NetworkReachability prevNetworkType);

        public delegate void StatusChangedEvent(ConnectionQuality status, ConnectionQuality prevStatus);
    }
}
