using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Network;
using Assets._Network.Photon;
using Assets._Network.Sender;
using Assets._Network.Sender.BasicEntity;
using Assets._Network.Sender.Minion;
using Assets._Network.Tools;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

/// <summary>
/// The game's network session: whether the game runs without its servers. Online, its Photon
/// client joins the match's room; each tick the game master sends what its entities' senders
/// recorded (all their properties when a player joins), stamped with the server time, and the
/// others apply it. The connection quality is rated per received packet and per frame.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public const byte EntitiesEventCode = 1;
    public const byte TimeKey = 0;
    public const byte EntitiesKey = 1;

    public static bool isOfflineMode;
    public static bool forceLerp;
    public static int InterpolationTimeLagInMilliseconds = 100;
    private static PhotonGame _connected;

    public float sendInterval = 0.1f;

    private readonly Dictionary<int, EntitySender> _senders = new Dictionary<int, EntitySender>();
    private float _nextSendTime;
    private bool _sendAll;

    /// <summary>The game master runs the match for all players: offline this program, online the room's master client.</summary>
    public static bool IsGameMaster { get { return isOfflineMode || (_connected != null && _connected.loadBalancingPeer.IsMasterClient); } }

    public static bool IsMultiplayer { get { return !isOfflineMode; } }

    public static bool IsConnected { get { return _connected != null && _connected.loadBalancingPeer.IsConnected; } }

    /// <summary>The local clock, in seconds.</summary>
    public static double CurrentTime { get { return Time.time; } }

    public PhotonGame PhotonGame { get; private set; }
    public ConnectionQualityAssesment ConnectionQuality { get; private set; }
    public int ServerTimeInMilliSeconds { get { return PhotonGame.loadBalancingPeer.ServerTimeInMilliSeconds; } }

    /// <summary>The local player and the room it is in; null while not in a room.</summary>
    public PlayerInfo LocalPlayer { get { return PhotonGame.loadBalancingPeer.IsConnected ? new PlayerInfo { ID = PhotonGame.loadBalancingPeer.ActorNr, Name = PhotonGame.loadBalancingPeer.PlayerName } : null; } }
    public Room CurrentRoom { get { return PhotonGame.loadBalancingPeer.IsConnected ? new Room(PhotonGame.loadBalancingPeer) : null; } }

    protected override void Awake()
    {
        base.Awake();
        PhotonGame = new PhotonGame();
        PhotonGame.onEvent += OnEvent;
        ConnectionQuality = new ConnectionQualityAssesment { photonInstance = PhotonGame };
    }

    private void Start()
    {
        if (!isOfflineMode)
        {
            PhotonGame.loadBalancingPeer.Connect();
            _connected = PhotonGame;
        }
    }

    private void Update()
    {
        PhotonGame.loadBalancingPeer.PlayerName = PlayerAccount.PlayerName;
        PhotonGame.loadBalancingPeer.Service();
        ConnectionQuality.Update();
        foreach (Entity entity in Singleton<EntityManager>.instance.Entities.Where(e => !_senders.ContainsKey(e.Id)).ToList())
        {
            _senders[entity.Id] = CreateSender(entity);
        }
        foreach (int id in _senders.Where(pair => pair.Value.Entity == null).Select(pair => pair.Key).ToList())
        {
            _senders.Remove(id);
        }
        if (!IsGameMaster || !PhotonGame.loadBalancingPeer.IsConnected || Time.time < _nextSendTime)
        {
            return;
        }
        _nextSendTime = Time.time + sendInterval;
        var entities = new Hashtable();
        foreach (KeyValuePair<int, EntitySender> pair in _senders)
        {
            Hashtable properties = pair.Value.TakeChanges();
            if (_sendAll)
            {
                properties = new Hashtable();
                pair.Value.GetAllProperties(properties);
            }
            if (properties != null && properties.Count > 0)
            {
                entities[pair.Key] = properties;
            }
        }
        _sendAll = false;
        if (entities.Count > 0)
        {
            PhotonGame.loadBalancingPeer.OpRaiseEvent(EntitiesEventCode, new Hashtable { { TimeKey, ServerTimeInMilliSeconds }, { EntitiesKey, entities } });
        }
    }

    private void OnEvent(EventData photonEvent)
    {
        if (photonEvent.Code == EventCode.Join)
        {
            _sendAll = true;
            return;
        }
        if (photonEvent.Code != EntitiesEventCode)
        {
            return;
        }
        var content = (Hashtable)photonEvent.CustomData;
        ConnectionQuality.UpdateStats((int)content[TimeKey]);
        foreach (KeyValuePair<object, object> pair in (Hashtable)content[EntitiesKey])
        {
            EntitySender sender;
            if (_senders.TryGetValue((int)pair.Key, out sender))
            {
                sender.UpdateProperties((Hashtable)pair.Value);
            }
        }
    }

    private static EntitySender CreateSender(Entity entity)
    {
        switch (entity)
        {
            case Minion minion:
                return new MinionSender(minion);
            case MovingSpawn spawn:
                return new MovingSpawnSender(spawn);
            case AttackingSpawn spawn:
                return new AttackingSpawnSender(spawn);
            case SimpleSpawn spawn:
                return new SimpleSpawnSender(spawn);
            case Hero hero:
                return new HeroSender(hero);
            case Mover mover:
                return new MoverSender(mover);
            case Attacker attacker:
                return new AttackerSender(attacker);
            default:
                return new EntitySender(entity);
        }
    }

    /// <summary>
    /// Rejoins the room that a lost connection left (the main menu asks each time it shows);
    /// offline there is none.
    /// </summary>
    public void TryReconnect()
    {
        if (!isOfflineMode && _connected == PhotonGame && !PhotonGame.loadBalancingPeer.IsConnected)
        {
            PhotonGame.loadBalancingPeer.Connect();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PhotonGame.loadBalancingPeer.Disconnect();
        if (_connected == PhotonGame)
        {
            _connected = null;
        }
    }
}
