using System;
using System.Collections;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

namespace Assets.game
{
    /// <summary>
    /// The match: puts the local player's hero and the AI's enemy heroes from the data on the map,
    /// then starts the game, keeps its time, ends it with a winner (the player manager keeps the
    /// results) and quits it to the main menu.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        /// <summary>
        /// The local player's hero, chosen in the room lobby for the next match; empty for the
        /// first hero used in game.
        /// </summary>
        public static string localHeroName;
        public int enemyCount = 2;
        public bool enemiesControlledByAI = true;
        public Vector3 westSpawnPoint;
        public Vector3 eastSpawnPoint;

        private float _startTime = -1f;

        public event Action onGameStartEvent;

        public event Action<Team, float> onGameEndEvent;

        public event Action onGameQuit;

        public Team Winner { get; private set; }

        public float GameCurrentGuiTime { get { return _startTime < 0f ? 0f : Time.time - _startTime; } }

        private void Start()
        {
            HeroInitValues[] heroes = Singleton<InitDataManager>.instance.Heroes.Where(h => h.isUsedInGame).ToArray();
            HeroInitValues local = heroes.FirstOrDefault(h => h.entityName == localHeroName) ?? heroes[0];
            EntityManager entities = Singleton<EntityManager>.instance;
            Singleton<PlayerManager>.instance.LocalHero = entities.CreateHero(local, Team.West, westSpawnPoint);
            int enemies = 0;
            foreach (HeroInitValues enemy in heroes.Where(h => h != local).Take(enemyCount))
            {
                Hero hero = entities.CreateHero(enemy, Team.East, eastSpawnPoint + Vector3.right * 2f * enemies++);
                ((HeroMasterController)hero.Controller).heroAI.IsHeroControlledByAI = enemiesControlledByAI;
            }
            GameStateManager.GoToState(GameStateType.PlayingGame);
        }

        /// <summary>The lobby's choice is for one match.</summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            localHeroName = null;
        }

        public void StartGame()
        {
            _startTime = Time.time;
            if (onGameStartEvent != null)
            {
                onGameStartEvent();
            }
        }

        public void EndGame(Team winner)
        {
            Winner = winner;
            Singleton<PlayerManager>.instance.CachePlayersData(winner, GameCurrentGuiTime);
            if (onGameEndEvent != null)
            {
                onGameEndEvent(winner, GameCurrentGuiTime);
            }
        }

        /// <summary>Leaves the match for the main menu.</summary>
        public void QuitGame()
        {
            if (onGameQuit != null)
            {
                onGameQuit();
            }
            GameStateManager.GoToState(GameStateType.MainMenu);
            Application.LoadLevel("MainMenu");
        }

        public void StartFunctionAfterTime(Action<object> function, float delay, object arg)
        {
            StartCoroutine(RunAfterTime(function, delay, arg));
        }

        private static IEnumerator RunAfterTime(Action<object> function, float delay, object arg)
        {
            yield return new WaitForSeconds(delay);
            function(arg);
        }
    }
}
