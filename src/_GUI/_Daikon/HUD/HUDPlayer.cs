/*
 * Drives the portrait panel for one selected entity. Each frame, Update polls its life, mana,
 * gold, scores, level and experience and pushes them into bars and labels, rewriting only when a
 * value has moved past a small threshold. SelectEntity switches the entity: it moves the
 * attack-target and level-up subscriptions from the old entity to the new one, and passes the
 * selection on to the skills, boost queue, stats and consumables panels. The local hero is
 * selected when the player manager raises onLocalHeroSet; that handler is subscribed in Awake and
 * removed in OnDestroy.
 */
using System;
using Assets;
using Assets._Client;
using Assets._Client.Utils;
using Assets._Common;
using Assets._Common.Editor.BuildSystem;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences.Level;
using Assets._GUI._Daikon.MainMenu.Twitch;
using Assets._Manager;
using Assets._Photon;
using Assets.game;
using Client;
using MatchmakingClient;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
	public class HUDPlayer : HUDElement 
	{
		public dfTextureSprite		avatar;
		
		public dfProgressBar		HPProgressBar;		
		public dfProgressBar		ManaProgressBar;
		public dfRadialSprite		barXP;

		public dfLabel				manaText;
		public dfLabel				hpText;
		public dfLabel				gold;
		public dfLabel				level;
		public dfLabel				kills;
		public dfLabel				deaths;
		
		private float				lastAvatarClick;

		private IEntityControllable selectedEntity;
		private IHeroControllable	selectedHero;
		
		public Texture2D Avatar 
		{
			get
			{
				return this.avatar.Texture as Texture2D;
			}
			set
			{
				this.avatar.Texture = value;
			}
		}

		public float HP
		{
			get
			{
				return this.HPProgressBar.Value;
			}
			set
			{
				// Each set moves the bar only 10 × deltaTime of the way toward the target, so at
				// 60 fps about 0.167 of the gap is closed per frame. The bar eases instead of
				// jumping, and the getter returns the displayed value rather than the target.
				this.HPProgressBar.Value = Mathf.Lerp(this.HPProgressBar.Value, value, 10f * Time.deltaTime);
			}
		}
		
		public float MP
		{
			get
			{
				return this.ManaProgressBar.Value;
			}
			set
			{
				// Eases toward the target in the same way as HP.
				this.ManaProgressBar.Value = Mathf.Lerp(this.ManaProgressBar.Value, value, 10f * Time.deltaTime);
			}
		}

		public float XP
		{
			get
			{
				return this.barXP.FillAmount;
			}
			set
			{
				// Eases toward the target in the same way as HP.
				this.barXP.FillAmount = Mathf.Lerp(this.barXP.FillAmount, value, 10f * Time.deltaTime);
			}
		}

		/// <summary>
		/// These hold the last maximums written into the text labels. UpdateLife and UpdateMana
		/// compare against them to notice when a maximum changes.
		/// </summary>
		public float MaxHP;
		public float MaxMana;

		private int levelValue;
		public int Level
		{
			get
			{
				return this.levelValue;
			}
			set
			{
				this.levelValue = value;
				this.level.Text = value.ToString();
			}
		}

		private int killsValue;
		public int Kills
		{
			get
			{
				return this.killsValue;
			}
			set
			{
				this.killsValue = value;
				this.kills.Text = value.ToString();
			}
		}
		
		private int deathsValue;
		public int Deaths
		{
			get
			{
				return this.deathsValue;
			}
			set
			{
				this.deathsValue = value;
				this.deaths.Text = value.ToString();
			}
		}
		
		private int goldValue;
		public int Gold
		{
			get
			{
				return this.goldValue;
			}
			set
			{
				this.goldValue = value;
				this.gold.Text = value.ToString();
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			PlayerManager.instance.onLocalHeroSet += OnLocalHeroSet;
		}
		
		protected void OnDestroy()
		{
			if (Singleton<PlayerManager>.instance)
			{
				Singleton<PlayerManager>.instance.onLocalHeroSet -= OnLocalHeroSet;
			}
			
			// The attack-target handler is removed here, whatever the input source, before the
			// reference is dropped.
			if (selectedEntity is IAttackerControllable)
			{
				((selectedEntity as IAttackerControllable).LocalEntity as Attacker).onAttackTargetChanged -= OnSelectedAttackerTargetChange;
			}
			if (selectedHero != null)
			{
				selectedHero.LocalEntity.RemoveOnLevelUpDelegate(OnSelectedHeroLevelUp);
			}
			selectedEntity = null;
		}

		public void SetEnergyType(EnergyType energy) 
		{
			ManaProgressBar.ProgressColor = EnergyColors.GetColor32(energy,1.2f);
		}

		private void Update()
		{
			// Nothing is drawn until an entity is selected and initialised.
			if (selectedEntity == null || !selectedEntity.Inited || this == null)
			{
				return;
			}

			float lifeProgress	= CalcLifeProgress();
			float manaProgress	= CalcManaProgress();
			
			// A dead entity shows empty bars and keeps the respawn countdown refreshed.
			if (selectedEntity.State == EntityState.Dead)
			{
				manaProgress = 0;
				lifeProgress = 0;
				UpdateRespawn();
			}
			UpdateGold();
			UpdateScores();
			UpdateLife(lifeProgress);
			UpdateMana(manaProgress);
			UpdateLevel();
			UpdateExpProgress();
		}

		private float CalcLifeProgress() 
		{
			return selectedEntity.Life / selectedEntity.MaxLife;
		}
		
		private float CalcManaProgress()
		{
			if (selectedHero != null)
			{
				// A mana pool of 2 or less counts as no mana, so the bar stays empty.
				if (selectedHero.MaxMana > 2.0f)
				{
					return selectedHero.Mana/selectedHero.MaxMana;
				}
				else
				{
					return 0;
				}
			}
			return 0;
		}

		private void UpdateRespawn()
		{
			if (selectedHero != null)
			{
				// The extra 0.5 s rounds to the nearest second, because ShowRespawn truncates to
				// int. For example, 3.7 s becomes 4.2, which shows as 4.
				var timeToRespawn =  TimeSpan.FromSeconds(selectedHero.TimeLeftToRespawn + 0.5f);
				// While the synchronised-respawn quest exists and the hero is not respawning
				// manually, the shared global timer is shown instead of the hero's own timer.
				if (SynchroRespawnQuest.instance != null && !selectedHero.IsManualRespawning)
				{
					float timeLeft = SynchroRespawnQuest.instance.GlobalRespawnTimeLeft;
					PersistentSingleton<GUIManager>.instance.GameLayout.HudRespawn.ShowRespawn(timeLeft + 0.5f);
				}
				else
				{
					PersistentSingleton<GUIManager>.instance.GameLayout.HudRespawn.ShowRespawn((float)timeToRespawn.TotalSeconds);
				}
			}	
		}

		private void UpdateScores()
		{
			int kills = 0;
			int deaths = 0;

			if (selectedHero != null && selectedHero.Score != null)
			{
				// The kills label counts assists as well: 3 kills and 2 assists show 5. With no
				// hero or no score, both labels fall back to 0.
				kills = selectedHero.Score.Kills + selectedHero.Score.Assists;
				deaths = selectedHero.Score.Deaths;
			}

			if (kills != this.Kills)
			{
				this.Kills = kills;
			}
			if (deaths != this.Deaths)
			{
				this.Deaths = deaths;
			}
		}

		private void UpdateLife(float lifeProgress)
		{
			// HP returns the eased value, so this check stays true while the bar catches up, and
			// each frame eases it further. Once the bar is within 0.0005 of the target and the
			// maximum is unchanged, nothing is rewritten.
			if (Mathf.Abs(HP - lifeProgress) > 0.0005f || Mathf.Abs(MaxHP - selectedEntity.MaxLife) > 0.1f)
			{
				HP = lifeProgress;
				MaxHP = selectedEntity.MaxLife;
				hpText.Text = Mathf.FloorToInt(selectedEntity.Life) + "/" + Mathf.FloorToInt(selectedEntity.MaxLife);
			}
		}
		
		private void UpdateMana(float manaProgress)
		{
			if (selectedHero != null)
			{
				if (Mathf.Abs(MP - manaProgress) > 0.0005f || Mathf.Abs(selectedHero.MaxMana - MaxMana) > 0.1f)
				{
					MP = manaProgress;
					MaxMana = selectedHero.MaxMana;
					// A maximum of 10 or less shows the bar with no numeric text.
					if (selectedHero.MaxMana > 10)
					{
						manaText.Text = Mathf.FloorToInt(selectedHero.Mana) + "/" + Mathf.FloorToInt(selectedHero.MaxMana);
					}
					else 
					{
						manaText.Text = String.Empty;
					}

				}
			}
		}
		
		private void UpdateGold()
		{
			// Cash is truncated to int, both for the comparison and for the display.
			if (selectedHero != null && selectedHero.Wallet != null && Gold != (int)selectedHero.Wallet.Cash)
			{
				Gold = (int)selectedHero.Wallet.Cash;
			}
		}
		
		private void UpdateLevel()
		{
			if (Level != selectedEntity.Lvl)
			{
				Level = selectedEntity.Lvl;
			}
		}

		private void UpdateExpProgress()
		{
			float progress = selectedEntity.ExpProgress;
			// Progress from 0 to 1 is mapped onto the radial fill range 0.67–0.908. For example,
			// 0.5 gives 0.67 + 0.238 × 0.5 = 0.789.
			progress = Mathf.Lerp(0.67f, 0.908f, progress);
			if (XP != progress)
			{
				XP = progress;
			}
		}

		public void OnHeroAvatar()
		{
			if (selectedEntity == null)
			{
				return;
			}
			
			// A second click within 0.5 s toggles camera centering on the entity. A slower click
			// pans the camera smoothly to the entity and records the time of that click.
			if((Time.time - lastAvatarClick)< 0.5f)
			{
				if (CameraController.instance.CharacterCentering)
				{
					CameraController.instance.CharacterCentering = false;
				}
				else
				{
					CameraController.instance.SetCenteringOnEntity(selectedEntity, 0f);
				}
			}
			else
			{
				CameraController.instance.SmoothLookAtPoint(selectedEntity.Position);
				lastAvatarClick = Time.time;
			}
		}

		public void OnHeroStats()
		{
			SelectEntity(PlayerManager.instance.LocalHero);
		}
		
		private void OnLocalHeroSet()
		{
			SelectEntity(PlayerManager.instance.LocalHero);
		}
		
		public IHeroControllable SelectedHero
		{
			get
			{
				return this.selectedHero;
			}
		}

		public void SelectEntity(IEntityControllable entity)
		{
			// The handler is removed only under the same non-local-input condition that is used
			// when it is added below, so the subscribe and unsubscribe calls stay paired.
			if (selectedEntity is IAttackerControllable)
			{
				if (!selectedEntity.Controller.IsLocalInput)
				{
					((selectedEntity as IAttackerControllable).LocalEntity as Attacker).onAttackTargetChanged -= OnSelectedAttackerTargetChange;
				}
			}

			selectedEntity = entity;
			
			if (selectedEntity is IAttackerControllable)
			{
				if (!selectedEntity.Controller.IsLocalInput)
				{
					((selectedEntity as IAttackerControllable).LocalEntity as Attacker).onAttackTargetChanged += OnSelectedAttackerTargetChange;
				}
			}
			
			Show();
			
			selectedEntity = entity;
			HUDSkills.instance.SelectEntity(selectedEntity);
			_GUI._Daikon.Layout.UIGameLayout.instance.BoostQueue.SelectEntity(selectedEntity);
			
			// Level 0 hides the level label.
			if (selectedEntity.Lvl == 0)
			{
				level.Hide();
			}
			else 
			{
				level.Show();
			}
			
			this.Avatar = selectedEntity.Icon;
			// The target panel starts from the new entity's current attack target, or null if the
			// entity cannot attack. Later changes arrive through OnSelectedAttackerTargetChange.
			PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = (selectedEntity as IAttackerControllable == null)
				? null
					: (selectedEntity as IAttackerControllable).AttackTarget;
			// For a hero, the level-up delegate moves from the previous hero to this one, the mana
			// bar is coloured by its energy type, and gold is shown. For any other entity type,
			// the previous hero's delegate is removed.
			if (selectedEntity.EntityType == EType.Hero)
			{
				if (selectedHero != null)
				{
					selectedHero.LocalEntity.RemoveOnLevelUpDelegate(OnSelectedHeroLevelUp);
				}
				
				selectedHero = selectedEntity as IHeroControllable;
				selectedHero.LocalEntity.AddOnLevelUpDelegate(OnSelectedHeroLevelUp);
				
				SetEnergyType(selectedHero.SkillEnergyType);
				gold.Show();
			}
			else
			{
				if (selectedHero != null)
				{
					selectedHero.LocalEntity.RemoveOnLevelUpDelegate(OnSelectedHeroLevelUp);
					selectedHero = null;
				}
			}
			// With no hero selected, the mana bar is emptied and gold is hidden, because both are
			// read only from selectedHero.
			if (this.selectedHero == null)
			{
				this.ManaProgressBar.Value = 0;
				this.manaText.Text = String.Empty;
				gold.Hide();
			}

			PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats.SetSelectedHero(this.selectedHero);

			PersistentSingleton<GUIManager>.instance.GameLayout.HudConsumables.SelectHero(this.selectedHero);
		}

		private void OnSelectedAttackerTargetChange(IAttackerControllable attacker, IEntityControllable target)
		{
			PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = target;
		}
		
		private void OnSelectedHeroLevelUp(IEntityControllable entity)
		{
			// Only a hero under local input plays the level-up sound and refreshes the skill-plus
			// buttons.
			if (selectedHero.IsControlledByLocalInput)
			{
				AudioManager.instance.PlayGUI(GUIAudioEventCode.HERO_LEVELUP);
				
				if (PersistentSingleton<GUIManager>.instance.GameLayout)
				{
					PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.UpdateSkillPlusButtons();
				}
			}
		}
		
		public void OnShowStatsClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			ToggleStats();
		}
		
		public void ToggleStats()
		{
			if (PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats.IsVisible)
			{
				PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats.Hide();
			}
			else
			{
				PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats.Show();
			}
		}
	}
}
