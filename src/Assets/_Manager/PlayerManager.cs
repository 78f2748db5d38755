/*
 * Setting LocalHero makes a fresh InputDispatcher for the hero's id, or none for null, and raises
 * onLocalHeroSet. The team lists and scores are worked out on each read from the entity manager's
 * heroes, not stored. CachePlayersData copies what the match summary needs into static fields that
 * outlive the manager. ClearPlayersData empties only the two team lists, leaving mode, winner,
 * points and time as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Item;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Shop;
using QuickgameData;

namespace Assets._Manager
{
    /// <summary>
    /// The local player's hero, its team and the enemy team, the teams' scores (their kills), and
    /// the dispatcher of its commands. At the end of a match it keeps what the summary shows, after
    /// the match is gone, until the summary is left.
    /// </summary>
    public class PlayerManager : Singleton<PlayerManager>
    {
        public static List<HeroSummaryContainer> CachedLocalPlayerTeam = new List<HeroSummaryContainer>();
        public static List<HeroSummaryContainer> CachedLocalPlayerEnemyTeam = new List<HeroSummaryContainer>();
        public static GameMode CachedMode;
        public static Team CachedWinnerTeam;
        public static float CachedWestTeamPoints;
        public static float CachedEastTeamPoints;
        public static float CachedGameTime;
        public static bool CachedIsMultiplayer;
        public static RoomTag CachedRoomTag;

        private IHeroControllable _localHero;

        public event Action onLocalHeroSet;

        public static InputDispatcher InputDispatcher { get; private set; }

        public IHeroControllable LocalHero
        {
            get { return _localHero; }
            set
            {
                _localHero = value;
                // A new dispatcher each time, so its command index restarts; a null hero leaves no
                // dispatcher at all.
                InputDispatcher = value == null ? null : new InputDispatcher(value.Id);
                if (onLocalHeroSet != null)
                {
                    onLocalHeroSet();
                }
            }
        }

        /// <summary>
        /// Throws when no local hero is set, as do the two team lists below.
        /// </summary>
        public Team LocalHeroTeam { get { return _localHero.EntityTeam; } }

        public string PlayerName { get { return PlayerAccount.PlayerName; } }

        public int ScoreWest { get; private set; }

        public int ScoreEast { get; private set; }

        /// <summary>
        /// Compares against the local hero's team, so the local hero counts in its own team.
        /// </summary>
        public IEnumerable<IHeroControllable> LocalPlayerTeam { get { return Heroes.Where(h => h.EntityTeam == _localHero.EntityTeam); } }

        public IEnumerable<IHeroControllable> LocalPlayerEnemyTeam { get { return Heroes.Where(h => h.EntityTeam != _localHero.EntityTeam); } }

        /// <summary>
        /// The cast assumes every entity of type Hero implements IHeroControllable; otherwise
        /// enumeration throws.
        /// </summary>
        private static IEnumerable<IHeroControllable> Heroes { get { return Singleton<EntityManager>.instance.GetEntitiesOfType(EType.Hero).Cast<IHeroControllable>(); } }

        public void UpdateScore()
        {
            // Only kills count: West heroes with 2, 0 and 5 kills give ScoreWest 7.
            ScoreWest = Heroes.Where(h => h.EntityTeam == Team.West).Sum(h => h.Score.Kills);
            ScoreEast = Heroes.Where(h => h.EntityTeam == Team.East).Sum(h => h.Score.Kills);
        }

        /// <summary>The teams' points are the mode's: tickets left, kill points, else kills.</summary>
        public void CachePlayersData(Team winner, float gameTime)
        {
            // Refreshes the kill scores first, since they are the last fallback for the team
            // points.
            UpdateScore();
            var tickets = Singleton<QuestManager>.instance.GetQuest<TicketCaptureQuest>();
            var deathMatch = Singleton<QuestManager>.instance.GetQuest<DeathMatchQuest>();
            CachedMode = InGameSettings.currentInstance.gameMode;
            CachedWinnerTeam = winner;
            CachedGameTime = gameTime;
            CachedIsMultiplayer = NetworkManager.IsMultiplayer;
            // Tickets win over death-match kill points, which win over kills; with both quests
            // present, tickets are used.
            CachedWestTeamPoints = tickets != null ? tickets.WestTicketsCount : deathMatch != null ? deathMatch.WestTeamKillPointsCount : ScoreWest;
            CachedEastTeamPoints = tickets != null ? tickets.EastTicketsCount : deathMatch != null ? deathMatch.EastTeamKillPointsCount : ScoreEast;
            // Select passes each hero's position in the list, starting at 0, as its slot.
            CachedLocalPlayerTeam = LocalPlayerTeam.Select(Summary).ToList();
            CachedLocalPlayerEnemyTeam = LocalPlayerEnemyTeam.Select(Summary).ToList();
        }

        public void ClearPlayersData()
        {
            CachedLocalPlayerTeam.Clear();
            CachedLocalPlayerEnemyTeam.Clear();
        }

        private HeroSummaryContainer Summary(IHeroControllable hero, int slot)
        {
            // Only the local hero shows the account name, the others their hero name; the icon is
            // kept by name, and each item icon is the best-tier item of its weapon, garment or
            // talisman slots.
            return new HeroSummaryContainer
            {
                Icon = hero.Icon.name,
                Lvl = hero.Lvl,
                EntityName = hero.EntityName,
                PlayerName = hero == _localHero ? PlayerName : hero.EntityName,
                Kills = hero.Score.Kills,
                Deaths = hero.Score.Deaths,
                Assists = hero.Score.Assists,
                slot = slot,
                EntityTeam = hero.EntityTeam,
                damageSlotIcon = HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(ShopCategory.Weapon)),
                defenseSlotIcon = HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(ShopCategory.Garment)),
                powerSlotIcon = HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(ShopCategory.Talisman))
            };
        }
    }
}
