/*
 * Shows the match clock and the team scores for the current game mode. When the game starts, a
 * layout is picked by mode: ticket counts fed by the ticket-capture quest, kill points fed by the
 * death-match quest, or, for other modes, score labels refreshed from the player manager whenever
 * the entity manager reports a death or a score change. Update reformats the clock only when the
 * seconds change. OnDestroy removes every subscription made here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Client;
using Assets._Client.Game.BasicGameplay;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.BasicEntity._Ai;
using Assets._Manager;
using Assets._Photon;
using Assets.game;
using Client;
using MatchmakingClient;
using UnityEngine;
using Math = System.Math;

namespace _GUI._Daikon.HUD
{
	public class HUDResults : HUDElement
	{
		public static HUDResults instance;
		public dfSprite 		BackgroundSprite;
		public dfTextureSprite TutorialBackgroundSprite;
		public dfLabel			labelScoreTeamRed;
		public dfLabel			labelScoreTeamBlue;
		public dfLabel 			timeSpriteText;
		public dfLabel			labelTicketsTeamRed;
		public dfLabel			labelTicketsTeamBlue;
		
		private TicketCaptureQuest 	ticketQuest;
		private DeathMatchQuest		dmQuest;
		private TimeSpan 				timeSpan;

		/// <summary>
		/// Raised when a team's ticket count falls below the last value shown.
		/// </summary>
		public event Action OnRedTeamTicketDrop;
		public event Action OnBlueTeamTicketDrop;

		/// <summary>
		/// Starting at -1 means the first check always passes while the quest count is 0 or more,
		/// so the initial value is drawn.
		/// </summary>
		private int ticketsBlue = -1;
		private int ticketsRed = -1;

		protected override void Start()
		{
			base.Start();
			Singleton<GameManager>.instance.onGameStartEvent += OnLoadMapFinished;
		}
		
		private void OnLoadMapFinished()
		{
			var gameMode = InGameSettings.currentInstance.gameMode;
			InitStats();
			if (gameMode == GameMode.ConquestPoint)
			{
				ticketQuest = QuestManager.instance.GetQuest<TicketCaptureQuest>();
				ticketQuest.OnWestTeamTicketDrop += BlueTeamTicketDrop;
				ticketQuest.OnEastTeamTicketDrop += RedTeamTicketDrop;
				labelTicketsTeamBlue.gameObject.SetActive(true);
				labelTicketsTeamRed.gameObject.SetActive(true);
				labelScoreTeamBlue.gameObject.SetActive(false);
				labelScoreTeamRed.gameObject.SetActive(false);
				// Called once straight away so the initial ticket counts appear before any drop
				// event.
				BlueTeamTicketDrop();
				RedTeamTicketDrop();
			}
			else if (gameMode == GameMode.DeathMatch)
			{
				dmQuest = QuestManager.instance.GetQuest<DeathMatchQuest>();
				dmQuest.onWestTeamKillPointsGet += BlueTeamKill;
				dmQuest.onEastTeamKillPointsGet += RedTeamKill;
				labelScoreTeamBlue.gameObject.SetActive(true);
				labelScoreTeamRed.gameObject.SetActive(true);			
				labelTicketsTeamBlue.gameObject.SetActive(false);
				labelTicketsTeamRed.gameObject.SetActive(false);
			}
			else
			{
				labelScoreTeamBlue.gameObject.SetActive(true);
				labelScoreTeamRed.gameObject.SetActive(true);
				labelTicketsTeamBlue.gameObject.SetActive(false);
				labelTicketsTeamRed.gameObject.SetActive(false);
				// Other modes subscribe only once the entity manager exists.
				StartCoroutine(InitCallbacks());
			}
			// When the local hero is on the East team, the background is mirrored.
			if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHeroTeam == Team.East)
			{
				BackgroundSprite.Flip = dfSpriteFlip.FlipHorizontal;
			}
		}

		private IEnumerator InitCallbacks()
		{
			while (EntityManager.instance == null) 
			{
				yield return new WaitForEndOfFrame();
			}
				
			EntityManager.instance.NotifyAboutDeathCallback += OnScore;
			EntityManager.instance.ScoreChangeCallback += OnScore;
			yield return null;
		}

		protected void InitStats()
		{
			// OnScore parses these labels with Int32.Parse, so they must always hold plain
			// integers.
			this.labelScoreTeamRed.Text = "0";
			this.labelScoreTeamBlue.Text = "0";
			this.labelTicketsTeamBlue.Text = "0";
			this.labelTicketsTeamRed.Text = "0";
			this.timeSpriteText.Text = "00:00";
		}

		private void Update()
		{
			// The clock updates only during play with a game layout present, and not while a
			// multiplayer game is disconnected.
			if (GameStateManager.Current.Type != GameStateType.PlayingGame
				|| !PersistentSingleton<GUIManager>.instance.GameLayout)
			{
				return;
			}

			if (NetworkManager.IsMultiplayer && !NetworkManager.IsConnected)
			{
				return;
			}

			var newTimeSpan = TimeSpan.FromSeconds(Singleton<GameManager>.instance.GameCurrentGuiTime);

			// Only the seconds component is compared, so the text is rebuilt at most once per
			// second change.
			if (this.timeSpan.Seconds == newTimeSpan.Seconds)
			{
				return;
			}
			this.timeSpan = newTimeSpan;
			// Hours are folded into minutes: 125 s shows 02:05, and 3725 s shows 62:05.
			var newTextTime = string.Format("{0:#00}:{1:D2}", this.timeSpan.Minutes + this.timeSpan.Hours*60, this.timeSpan.Seconds);
			this.timeSpriteText.Text = newTextTime;
		}

		private void BlueTeamTicketDrop()
		{
			// The label is updated when the count rose or when the red count is above 0. A fall
			// raises OnBlueTeamTicketDrop: shown 10, quest 9 fires the event and shows 9. Negative
			// counts are clamped to 0.
			if (ticketsBlue < ticketQuest.WestTicketsCount || ticketsRed > 0)
			{
				if (ticketsBlue > ticketQuest.WestTicketsCount && OnBlueTeamTicketDrop != null)
				{
					OnBlueTeamTicketDrop();
				}
				ticketsBlue = Math.Max(ticketQuest.WestTicketsCount, 0);
				labelTicketsTeamBlue.Text = ticketsBlue.ToString();
			}
		}

		private void RedTeamTicketDrop()
		{
			// Same as BlueTeamTicketDrop with the teams swapped, gated on the blue count instead.
			if (ticketsRed < ticketQuest.EastTicketsCount || ticketsBlue > 0)
			{
				if (ticketsRed > ticketQuest.EastTicketsCount && OnRedTeamTicketDrop != null)
				{
					OnRedTeamTicketDrop();
				}
				ticketsRed = Math.Max(ticketQuest.EastTicketsCount, 0);
				labelTicketsTeamRed.Text = ticketsRed.ToString();
			}
		}

		private void BlueTeamKill()
		{
			labelScoreTeamBlue.Text = dmQuest.WestTeamKillPointsCount.ToString();
		}

		private void RedTeamKill()
		{
			labelScoreTeamRed.Text = dmQuest.EastTeamKillPointsCount.ToString();
		}

		/// <summary>
		/// Adapts the score-change callback signature to the shared OnScore.
		/// </summary>
		private void OnScore(IHeroControllable hero)
		{
			OnScore();
		}

		/// <summary>
		/// Adapts the death-notification callback signature to the shared OnScore.
		/// </summary>
		private void OnScore(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
		{
			OnScore();
		}
		
		public void OnScore()
		{
			if (PlayerManager.instance == null)
			{
				return;
			}
			// The player manager recomputes the scores first; each label is then rewritten only if
			// it differs. East maps to red and West to blue.
			PlayerManager.instance.UpdateScore();
			if (Int32.Parse(labelScoreTeamRed.Text) != PlayerManager.instance.ScoreEast)
			{
				labelScoreTeamRed.Text = PlayerManager.instance.ScoreEast.ToString();
			}
			if (Int32.Parse(labelScoreTeamBlue.Text) != PlayerManager.instance.ScoreWest)
			{
				labelScoreTeamBlue.Text = PlayerManager.instance.ScoreWest.ToString();
			}
		}

		private void OnDestroy()
		{
			if (ticketQuest != null)
			{
				ticketQuest.OnWestTeamTicketDrop -= BlueTeamTicketDrop;
				ticketQuest.OnEastTeamTicketDrop -= RedTeamTicketDrop;
			}

			if (dmQuest != null)
			{
				dmQuest.onWestTeamKillPointsGet -= BlueTeamKill;
				dmQuest.onEastTeamKillPointsGet -= RedTeamKill;
			}
			
			if (EntityManager.instance) 
			{
				EntityManager.instance.NotifyAboutDeathCallback -= OnScore;
				EntityManager.instance.ScoreChangeCallback -= OnScore;
			}
			
			if (Singleton<GameManager>.instance)
			{
				Singleton<GameManager>.instance.onGameStartEvent -= OnLoadMapFinished;			
			}

			instance = null;
		}
	}
}
