/*
 * Tests the network layer piece by piece. The list, inventory and wallet senders record the slots
 * they change for a peer, and apply a peer's table without recording it. Also covered are the
 * spawn, minion and hero senders, connection-quality rating, the game master's broadcasts,
 * reconnecting, region probing and the streaming downloader. JoinRemote adds remote PhotonGame
 * peers to the static Remotes list, so Begin can disconnect them before resetting the engine loop
 * for the next test. LocalServer answers real loopback HTTP requests on a background thread, so
 * the region and download code talk to real sockets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using Assets._Network.Codes;
using Assets._Network.Photon;
using Assets._Network.Sender;
using Assets._Network.Sender.Minion;
using Assets._Network.Sender.NewInventory;
using Assets._Network.Tools;
using Assets._Shop;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Static, so peers joined in one test are still reachable when the next test's Begin
        /// disconnects them.
        /// </summary>
        private static readonly List<PhotonGame> Remotes = new List<PhotonGame>();

        /// <summary>
        /// A bare item with only settable fields, enough for the inventory sender to stack and sort
        /// by category.
        /// </summary>
        private class TestItem : IBaseItem
        {
            public Id Id { get; set; }
            public ShopCategory Category { get; set; }
            public ItemTier ItemTier { get; set; }
            public Texture2D Icon { get; set; }
        }

        // Answers each request with the response after the delay; keeps the first request line.
        private sealed class LocalServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS pick a free port; Port reads the chosen one back after Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Written by the server thread; the test reads it only after the client has received
            /// the response.
            /// </summary>
            public string RequestLine;

            public LocalServer(byte[] response, int delayMs = 0)
            {
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        // Serves one connection at a time until Dispose stops the listener.
                        // Stopping makes AcceptTcpClient throw, and the empty catch ends the
                        // thread.
                        while (true)
                        {
                            using TcpClient client = _listener.AcceptTcpClient();
                            NetworkStream stream = client.GetStream();
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            // Only the first request line is kept, so later requests to the same
                            // server do not overwrite it.
                            RequestLine ??= reader.ReadLine();
                            // Reads and drops header lines up to the blank line that ends the
                            // request, before answering.
                            while (reader.ReadLine() is string line && line.Length > 0) { }
                            // The delay before answering is how the region test makes one server
                            // slow.
                            Thread.Sleep(delayMs);
                            stream.Write(response, 0, response.Length);
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public string Url => "http://127.0.0.1:" + Port + "/status";
            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public void Dispose() => _listener.Stop();
        }

        /// <summary>
        /// Content-Length and Connection: close tell the client where the body ends. A 2-byte body,
        /// for example, gets "Content-Length: 2".
        /// </summary>
        private static byte[] HttpResponse(byte[] body) =>
            Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n").Concat(body).ToArray();

        private static void Begin(bool offline)
        {
            // Peers must be disconnected before the loop is reset, or a leftover remote could
            // still answer or raise events in the next test.
            Remotes.ForEach(r => r.loadBalancingPeer.Disconnect());
            Remotes.Clear();
            EngineLoop.Reset();
            NetworkManager.isOfflineMode = offline;
            // Set back to 100 because the connection-quality code changes this shared static
            // value.
            NetworkManager.InterpolationTimeLagInMilliseconds = 100;
        }

        private static List<Hashtable> JoinRemote(out PhotonGame remote)
        {
            var received = new List<Hashtable>();
            remote = new PhotonGame();
            // Each event's custom data is kept as the table the sender raised.
            remote.onEvent += e => received.Add((Hashtable)e.CustomData);
            remote.loadBalancingPeer.Connect();
            Remotes.Add(remote);
            return received;
        }

        private static T New<T>(Action<T> setup = null) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            // The GameObject is created inactive so AddComponent delays Awake and OnEnable until
            // setup has filled the fields.
            go.SetActive(false);
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// In an entities event, content[EntitiesKey] maps entity ids to property tables; this
        /// returns the table for one id.
        /// </summary>
        private static Hashtable Table(Hashtable content, int id) => (Hashtable)((Hashtable)content[NetworkManager.EntitiesKey])[id];

        [Fact]
        public void TheSendableListSwapRemovesAndTheListSenderRecordsEachChangeForThePeer()
        {
            var list = new SendableList<string>();
            var sender = new ListSender<string>(list);
            sender.Add("a");
            sender.Add("b");
            sender.Add("c");
            // Reading past the end returns null instead of throwing.
            Assert.Null(sender[3]);

            // The removal swaps: the last element "c" moves into slot 0 and the list becomes [c,
            // b]. modified holds slot 0 = c, slot 1 = b (from the adds, not yet cleared) and slot
            // 2 = null for the dropped end.
            sender.RemoveAt(0);
            Assert.Equal(new[] { "c", "b" }, new[] { list[0], list[1] });
            Assert.Equal(new object[] { "c", "b", null }, new[] { sender.modified[0], sender.modified[1], sender.modified[2] });

            var peer = new SendableList<string>();
            peer.Add("old0");
            peer.Add("old1");
            peer.Add("old2");
            // The peer holds three old entries. It takes the slot values, and the null at index 2
            // shortens it to two.
            peer.UpdateProperties(sender.modified);
            Assert.Equal(2, peer.Count);
            Assert.Equal(new[] { "c", "b" }, new[] { peer[0], peer[1] });

            // Clearing modified acts as a sent batch, so the next update carries only what Clear
            // records.
            sender.modified.Clear();
            sender.Clear();
            peer.UpdateProperties(sender.modified);
            Assert.Equal(0, peer.Count);

            // A removal still unsent when the list is cleared reaches the peer too.
            sender.Add("d");
            sender.Add("e");
            peer.UpdateProperties(sender.modified);
            sender.modified.Clear();
            sender.RemoveAt(0);
            sender.Clear();
            peer.UpdateProperties(sender.modified);
            Assert.Equal(0, peer.Count);
        }

        [Fact]
        public void SpawnAndMinionSendersRecordTheirInitValuesThenChangesAndApplyRemoteTablesWithoutRecording()
        {
            Begin(true);
            var owner = New<SimpleSpawn>();
            var wall = New<SimpleSpawn>(s => { s.SpawnOwner = owner; s.Commands = new[] { "wall" }; s.LookAtPosition = Vector3.forward; s.transform.localScale = new Vector3(3f, 1f, 1f); });
            var sender = new SimpleSpawnSender(wall);
            // The first take holds the values the spawn was set up with, with the owner sent as
            // its id.
            Hashtable first = sender.TakeChanges();
            Assert.Equal(owner.Id, first[EntityProperty.OwnerID]);
            Assert.Equal(new Vector3(3f, 1f, 1f), first[EntityProperty.Scale]);
            Assert.Same(wall.Commands, first[EntityProperty.Commands]);
            Assert.Equal(Vector3.forward, first[EntityProperty.LookAtPosition]);

            wall.Position = Vector3.right;
            // A position change is not reported at once. It waits for the sender's interval, and
            // the take after 0.35 s holds Position only.
            Assert.Null(sender.TakeChanges());
            EngineLoop.Run(0.35f);
            Assert.Equal(new object[] { EntityProperty.Position }, sender.TakeChanges().Keys);
            // Reactivate marks every property again, so the next take holds all 8.
            sender.Reactivate();
            EngineLoop.Run(0.35f);
            Assert.Equal(8, sender.TakeChanges().Count);

            var unowned = new MovingSpawnSender(New<MovingSpawn>());
            var snapshot = new Hashtable();
            unowned.GetAllProperties(snapshot);
            // A spawn with no owner sends -1 as OwnerID.
            Assert.Equal(-1, snapshot[EntityProperty.OwnerID]);

            var minion = New<Minion>(m => { m.MinionLane = 2; m.waypoints = new[] { Vector3.zero, new Vector3(10f, 0f, 0f) }; });
            var minionSender = new MinionSender(minion);
            // After one frame the minion is heading to its second waypoint, so Waypoint is 1.
            EngineLoop.Frame();
            snapshot = new Hashtable();
            minionSender.GetAllProperties(snapshot);
            Assert.Equal(2, snapshot[EntityProperty.Lane]);
            Assert.Equal(1, snapshot[EntityProperty.Waypoint]);
            // The lane set before the sender was made is also in the first take.
            Assert.Equal(2, minionSender.TakeChanges()[EntityProperty.Lane]);

            // LostLife 30 sets life to MaxLife − 30. The empty take at the end shows that applying
            // a remote table records nothing for sending back.
            minionSender.UpdateProperties(new Hashtable { { EntityProperty.Position, new Vector3(5f, 0f, 0f) }, { EntityProperty.LostLife, 30f }, { EntityProperty.Lane, 3 }, { EntityProperty.Waypoint, 0 } });
            var copy = New<SimpleSpawn>();
            // The copy turns the OwnerID in the table back into the owner object.
            new SimpleSpawnSender(copy).UpdateProperties(first);
            Assert.Equal(new object[] { owner, wall.Commands, 3, 0 }, new object[] { copy.SpawnOwner, copy.Commands, minion.MinionLane, minion.CurrentWaypoint });
            Assert.Equal(new Vector3(5f, 0f, 0f), minion.Position);
            Assert.Equal(minion.MaxLife - 30f, minion.Life);
            Assert.Empty(minionSender.TakeChanges());
        }

        [Fact]
        public void TheInventorySenderRecordsTheTouchedSlotsAndAppliesRemoteSlotsWithoutRecording()
        {
            var sender = new InventorySender(new BaseInventory(3), null);
            var sword = new TestItem { Id = new Id("sword"), Category = ShopCategory.Weapon, ItemTier = ItemTier.Tier2 };
            // Two adds of the same sword stack in slot 0 with a count of 2, and the cloak goes to
            // slot 1. The switch moves the swords to slot 2 and leaves slot 0 empty, recorded as
            // ItemId "" and Count 0.
            sender.AddItem(sword);
            sender.AddItem(sword);
            sender.AddItem(new TestItem { Id = new Id("cloak"), Category = ShopCategory.Garment });
            sender.SwitchSlots(sender.GetSlot(0), sender.GetSlot(2));
            // Reads ItemId and Count from a recorded slot table.
            Func<object, object[]> slot = s => new[] { ((Hashtable)s)[(byte)SlotProperty.ItemId], ((Hashtable)s)[(byte)SlotProperty.Count] };
            Assert.Equal(new object[] { "", 0 }, slot(sender.modified[0]));
            Assert.Equal(new object[] { "sword", 2 }, slot(sender.modified[2]));
            Assert.Same(sword, sender.GetSlotsByCategory(ShopCategory.Weapon).Single().Item);

            var copy = new InventorySender(new BaseInventory(3), null);
            // Slots applied from the other side leave copy.modified empty.
            copy.UpdateProperties(sender.GetAllSlots());
            Assert.Equal("0:-, 1:cloak x1, 2:sword x2", copy.ToString());
            Assert.Empty(copy.modified);

            // Clear records the emptied slot 2 as "" and 0.
            sender.Clear();
            Assert.Equal(new object[] { "", 0 }, slot(sender.modified[2]));
        }

        [Fact]
        public void TheWalletSenderRecordsEachValueSetAndAppliesARemoteTableWithoutRecording()
        {
            var sender = new WalletSender(new Wallet());
            // Each setter records its value under its WalletProperty key.
            sender.Cash = 300f;
            sender.TotalCash = 500f;
            Assert.Equal(new object[] { 300f, 500f }, new[] { sender.modified[WalletProperty.Cash], sender.modified[WalletProperty.TotalCash] });

            var copy = new WalletSender(new Wallet());
            copy.UpdateProperties((Hashtable)sender.GetAllSlots());
            Assert.Equal(300f, copy.Wallet.Cash);
            Assert.Empty(copy.modified);
        }

        [Fact]
        public void ConnectionQualityRatesLagAndJitterOver30SamplesAndStepsTheInterpolationLag()
        {
            Begin(true);
            var quality = new ConnectionQualityAssesment();
            var changes = new List<ConnectionQuality>();
            quality.StatusChanged += (status, previous) => changes.Add(status);
            // Feeds 30 samples, one per frame, with the delay below the server clock alternating
            // between the even and odd values. Each call fills a whole window of 30.
            Action<int, int> samples = (even, odd) =>
            {
                for (int i = 0; i < 30; i++)
                {
                    EngineLoop.Frame();
                    quality.UpdateStats(NetworkManager.instance.ServerTimeInMilliSeconds - (i % 2 == 0 ? even : odd));
                }
            };

            samples(40, 60);
            // Delays 40 and 60 average to a lag of 50. The jitter of 10 is how far each sample is
            // from that average.
            Assert.Equal("lag/lerp/jitter: 050/050/010", quality.Stats);
            Assert.Equal(ConnectionQuality.Excellent, quality.Status);
            samples(150, 170);
            Assert.Equal(ConnectionQuality.Good, quality.Status);
            // A worse rating also raises the shared interpolation lag from 100 to 164.
            Assert.Equal(164, NetworkManager.InterpolationTimeLagInMilliseconds);
            samples(50, 200);
            // Delays 50 and 200 average to 125; each is 75 away, so the jitter is 75.
            Assert.Equal(75, quality.Jitter);
            samples(2500, 2500);
            Assert.Equal(292, NetworkManager.InterpolationTimeLagInMilliseconds);
            // A status appears only when the rating changes, so the four status changes give four
            // entries.
            Assert.Equal(new[] { ConnectionQuality.Excellent, ConnectionQuality.Good, ConnectionQuality.Weak, ConnectionQuality.Interrupted }, changes);
        }

        [Fact]
        public void TheGameMasterSendsEachTickWhatItsEntitiesChangedAndAllOfThemToAPlayerWhoJoins()
        {
            // Online with no other peer yet, so after one frame this client is the game master.
            Begin(false);
            New<NetworkManager>();
            var mover = New<Hero>();
            EngineLoop.Frame();
            Assert.True(NetworkManager.IsGameMaster);

            List<Hashtable> received = JoinRemote(out PhotonGame remote);
            // The 0.25 s run lets the master send a full snapshot to the new peer. Service then
            // delivers it into received.
            EngineLoop.Run(0.25f);
            remote.loadBalancingPeer.Service();
            Hashtable all = Table(received.Single(), mover.Id);
            // A joining peer gets all 8 of the hero's properties; an empty attack target is sent
            // as -1.
            Assert.Equal(8, all.Count);
            Assert.Equal(-1, all[EntityProperty.AttackTarget]);

            mover.MoveTargetPosition = new Vector3(3f, 0f, 0f);
            mover.Gold = 80f;
            ((HeroMasterController)mover.Controller).BuyItem(new Id("GreenHealingPotion"), New<VendorEntity>());
            EngineLoop.Run(0.2f);
            remote.loadBalancingPeer.Service();
            // received[1] is the tick after the join and holds only changed properties. LostLife
            // is absent because life did not change.
            Hashtable moved = Table(received[1], mover.Id);
            Assert.Equal(new Vector3(3f, 0f, 0f), moved[EntityProperty.MoveTarget]);
            Assert.Equal(EntityState.Run, moved[EntityProperty.State]);
            Assert.False(moved.ContainsKey(EntityProperty.LostLife));

            var client = New<Hero>();
            var clientSender = new HeroSender(client);
            // Applying the delta to another hero gives gold 80 − 50 = 30 and the potion in slot 0.
            // The wallet is not recorded again for sending.
            clientSender.UpdateProperties(moved);
            Assert.Equal(new object[] { 30f, "GreenHealingPotion", false }, new object[] { client.Gold, client.Inventory.GetSlot(0).ItemId.Value, clientSender.TakeChanges().ContainsKey(EntityProperty.Wallet) });
        }

        [Fact]
        public void TryReconnectRejoinsTheRoomALostConnectionLeftButNotOffline()
        {
            Begin(false);
            NetworkManager network = New<NetworkManager>();
            EngineLoop.Frame();
            // A dropped connection; TryReconnect joins again and the peer is connected.
            network.PhotonGame.loadBalancingPeer.Disconnect();
            network.TryReconnect();
            Assert.True(network.PhotonGame.loadBalancingPeer.IsConnected);

            network.PhotonGame.loadBalancingPeer.Disconnect();
            // In offline mode TryReconnect leaves the peer disconnected.
            NetworkManager.isOfflineMode = true;
            network.TryReconnect();
            Assert.False(network.PhotonGame.loadBalancingPeer.IsConnected);
        }

        [Fact]
        public void AClientAppliesTheMastersTablesAndRatesTheConnectionPerPacketAndPerFrame()
        {
            Begin(false);
            // The remote joins first and holds the master role. Its round trip is set to 200 ms.
            JoinRemote(out PhotonGame master);
            master.loadBalancingPeer.RoundTripTime = 200;
            NetworkManager network = New<NetworkManager>();
            var entity = New<Entity>();
            EngineLoop.Frame();
            // Joining after the remote, this client is not master and applies the master's tables.
            Assert.False(NetworkManager.IsGameMaster);

            // Forty packets, one per frame, each with position x and LostLife equal to i.
            for (int i = 1; i <= 40; i++)
            {
                var properties = new Hashtable { { EntityProperty.Position, new Vector3(i, 0f, 0f) }, { EntityProperty.LostLife, (float)i } };
                master.loadBalancingPeer.OpRaiseEvent(NetworkManager.EntitiesEventCode, new Hashtable { { NetworkManager.TimeKey, master.loadBalancingPeer.ServerTimeInMilliSeconds }, { NetworkManager.EntitiesKey, new Hashtable { { entity.Id, properties } } } });
                EngineLoop.Frame();
            }
            // The entity is shown behind the newest packet by the interpolation lag, at x 34–35
            // rather than 40. LostLife is interpolated the same way and matches x.
            Assert.InRange(entity.Position.x, 34f, 35f);
            Assert.Equal(entity.Position.x, entity.LostLife);
            Assert.InRange(network.ConnectionQuality.Lag, 100, 117);
            Assert.Equal(ConnectionQuality.Good, network.ConnectionQuality.Status);

            // With no packets for 2.5 s the rating falls to Interrupted. After 61 s in all it
            // becomes Disconnected.
            EngineLoop.Run(2.5f);
            Assert.Equal(ConnectionQuality.Interrupted, network.ConnectionQuality.Status);
            EngineLoop.Run(58.5f, 0.5f);
            Assert.Equal(ConnectionQuality.Disconnected, network.ConnectionQuality.Status);
        }

        [Fact]
        public void TheRegionProbeChoosesTheFastestRegionThatAnswers()
        {
            // Each probe resets the loop and makes a RegionSelector with the two status URLs. It
            // runs frames with 10 ms sleeps until a region is chosen, or returns null after 1000
            // frames.
            Func<string, string, RegionSelector.RegionInfo> probe = (us, eu) =>
            {
                Begin(true);
                RegionSelector.RegionInfo chosen = null;
                New<RegionSelector>(r => { r.usStatusUrl = us; r.euStatusUrl = eu; r.onRegionDetermined = region => chosen = region; });
                for (int i = 0; i < 1000 && chosen == null; i++)
                {
                    EngineLoop.Frame();
                    Thread.Sleep(10);
                }
                return chosen;
            };
            // Both servers answer "OK", one after a 1.5 s delay, so the fast one's region must win
            // either way round.
            using var slow = new LocalServer(HttpResponse(Encoding.ASCII.GetBytes("OK")), 1500);
            using var fast = new LocalServer(HttpResponse(Encoding.ASCII.GetBytes("OK")));
            Assert.Equal(Regions.EU, probe(slow.Url, fast.Url).Region);
            Assert.Equal(Regions.US, probe(fast.Url, slow.Url).Region);

            // A stopped listener refuses connections, so that region never answers and the slow
            // one is chosen.
            var closed = new LocalServer(new byte[0]);
            closed.Dispose();
            Assert.Equal(Regions.EU, probe(closed.Url, slow.Url).Region);
        }

        [Fact]
        public void TheStreamingDownloaderReadsTheBodyALocalServerSendsAndCountsItsBytes()
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            // The body is an int (4 bytes), a float (4), "hero" with a 1-byte length prefix (5)
            // and 3 raw bytes: 16 bytes in all.
            writer.Write(7);
            writer.Write(1.5f);
            writer.Write("hero");
            writer.Write(new byte[] { 1, 2, 3 });
            using var server = new LocalServer(HttpResponse(body.ToArray()));

            // The space in the path must go out as %20, as the request line the server kept shows.
            using var download = new StreamingDownloader("127.0.0.1:" + server.Port, "/data/map file.bin");
            Assert.Equal(16, download.AvailableBytes);
            // Completion is reported only once the reader has used up every byte.
            Assert.False(download.FileDownloadComplete);
            Assert.Equal(7, download.Reader.ReadInt32());
            Assert.Equal(1.5f, download.Reader.ReadSingle());
            Assert.Equal("hero", download.Reader.ReadString());
            Assert.Equal(new byte[] { 1, 2, 3 }, download.Reader.ReadBytes(3));
            Assert.Equal(0, download.AvailableBytes);
            Assert.True(download.FileDownloadComplete);
            Assert.Equal("GET /data/map%20file.bin HTTP/1.1", server.RequestLine);
        }
    }
}
