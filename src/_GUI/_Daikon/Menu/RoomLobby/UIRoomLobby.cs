using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using Assets._Client;
using Assets._Network;
using Assets._OutGame;
using Assets.game;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// The room lobby: a slot per player of each team, showing the room's players where the lobby
    /// logic seats them (again as players join or leave), its bots, or the free slots; the champion
    /// cards in their scroll list, and the ready and start buttons.
    /// </summary>
    public class UIRoomLobby : UIMenu
    {
        public List<PlayerLobbyListItemDaikon> WestSlots = new List<PlayerLobbyListItemDaikon>();

        public List<PlayerLobbyListItemDaikon> EastSlots = new List<PlayerLobbyListItemDaikon>();

        public List<dfControl> ChampionCards = new List<dfControl>();

        public dfScrollPanel ChampionCardsScrollList;

        public dfButton readyButton;

        public dfButton startButton;

        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < WestSlots.Count; i++)
            {
                WestSlots[i].Init(Team.West, i);
            }
            for (int i = 0; i < EastSlots.Count; i++)
            {
                EastSlots[i].Init(Team.East, i);
            }
        }

        protected override void Start()
        {
            base.Start();
            NetworkManager.instance.PhotonGame.onEvent += OnEvent;
        }

        public override void Show()
        {
            ShowChampionCards();
            base.Show();
            ShowSlots();
        }

        /// <summary>A card per hero the player owns; the card clicked chooses the hero for the match.</summary>
        private void ShowChampionCards()
        {
            ChampionCardsScrollList.Clear();
            ChampionCards.Clear();
            foreach (Hero hero in PersistentSingleton<InitDataManager>.instance.OutGameHeroes.Where(h => h.IsAvailable && h.IsOwned))
            {
                dfButton card = ChampionCardsScrollList.AddControl<dfButton>();
                card.Text = hero.GetEntityName();
                card.gameObject.AddComponent<UISectionControl>();
                string heroName = hero.HeroDefId;
                card.Click += (control, args) => GameManager.localHeroName = heroName;
                ChampionCards.Add(card);
            }
        }

        /// <summary>The start button, shown to the game master: the match.</summary>
        public void OnStartClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            GameStateManager.GoToState(GameStateType.LoadingGame);
        }

        public void ShowSlots()
        {
            Room room = NetworkManager.instance.CurrentRoom;
            startButton.IsVisible = NetworkManager.IsGameMaster;
            foreach (PlayerLobbyListItemDaikon slot in WestSlots.Concat(EastSlots))
            {
                PlayerInfo player = room == null ? null : RoomLobbyLogic.GetPlayerInSlot(room, slot.PlayerTeam, slot.PlayerSlot);
                if (player != null)
                {
                    slot.Select(player);
                }
                else
                {
                    slot.Clear(room);
                }
            }
        }

        private void OnEvent(EventData photonEvent)
        {
            if ((photonEvent.Code == EventCode.Join || photonEvent.Code == EventCode.Leave) && IsVisible)
            {
                ShowSlots();
            }
        }

        private void OnDestroy()
        {
            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.PhotonGame.onEvent -= OnEvent;
            }
        }
    }
}
