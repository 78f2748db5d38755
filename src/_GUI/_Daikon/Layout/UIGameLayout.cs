/*
 * Awake publishes the instance and Start subscribes to the game manager's start and end events.
 * Bars are built once per game start from the heroes that exist then; Update refreshes their mana
 * and level every frame. OnGameEnd shows the score and schedules LeaveMatch, which quits the game.
 */
using System.Collections.Generic;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Item;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets.game;
using UnityEngine;

namespace _GUI._Daikon.Layout
{
    /// <summary>
    /// The in-match HUD, reached through its static instance. When the game starts each hero gets
    /// its bar (from HeroBarPrefab); when it ends the score banner shows for resultsTime seconds,
    /// then the match is left for the summary.
    /// </summary>
    public class UIGameLayout : UILayout
    {
        /// <summary>
        /// Set in Awake; OnDestroy sets it back to null only if it still points to this layout.
        /// </summary>
        public static UIGameLayout instance;

        public List<dfFont> HUDFonts = new List<dfFont>();

        public ChannelingHUDItem ChannelingHUDItem;

        public HUDPlayer HudPlayer;

        public HUDRespawn HudRespawn;

        public HUDSkills HUDSkills;

        public HUDTarget HudTarget;

        public HUDStats HUDStats;

        public HUDConsumables HudConsumables;

        public HUDBoostQueue BoostQueue;

        public HUDQuickMessage HUDQuickMessage;

        public HUDScore HudScore;

        public HUDElement HUDSummary;

        public HeroHUDItem HeroBarPrefab;

        public float resultsTime = 5f;

        public readonly List<HeroHUDItem> HeroBars = new List<HeroHUDItem>();

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            Singleton<GameManager>.instance.onGameStartEvent += OnGameStart;
            Singleton<GameManager>.instance.onGameEndEvent += OnGameEnd;
        }

        private void OnGameStart()
        {
            foreach (Entity entity in Singleton<EntityManager>.instance.GetEntitiesOfType(EType.Hero))
            {
                // Assumes every Hero-type entity implements IHeroControllable; otherwise the cast
                // throws InvalidCastException.
                var hero = (IHeroControllable)entity;
                var bar = ((GameObject)Instantiate(HeroBarPrefab.gameObject)).GetComponent<HeroHUDItem>();
                // Parenting makes the bar follow its hero. Setting transform.parent keeps the
                // bar's world position.
                bar.transform.parent = entity.transform;
                bar.Owner = hero;
                bar.Hero = hero;
                bar.Team = hero.EntityTeam;
                // Enemy means the hero's team differs from the local hero's team.
                bar.IsEnemy = hero.EntityTeam != PlayerManager.instance.LocalHeroTeam;
                bar.PlayerName = hero.EntityName;
                bar.gameObject.SetActive(true);
                HeroBars.Add(bar);
            }
        }

        private void Update()
        {
            foreach (HeroHUDItem bar in HeroBars)
            {
                // MP is set from the ratio of mana to max mana, every frame for every bar.
                bar.MP = bar.Hero.Mana / bar.Hero.MaxMana;
                bar.Level = bar.Hero.Lvl.ToString();
            }
        }

        private void OnGameEnd(Team winner, float time)
        {
            HudScore.Show();
            // Invoke finds the method by its name string, so renaming LeaveMatch breaks this call
            // without a compile error. The delay follows the game's time scale.
            Invoke("LeaveMatch", resultsTime);
        }

        private void LeaveMatch()
        {
            Singleton<GameManager>.instance.QuitGame();
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            base.OnDestroy();
        }
    }
}
