/*
 * Shows a respawn countdown. ShowRespawn is called repeatedly with the remaining time: the first
 * call while hidden starts the Display coroutine, and later calls only queue a correction, which
 * the coroutine applies after its next one-second tick.
 */
using System.Collections;
using UnityEngine;
using Assets;
using Assets._Controllable.BasicEntity;
using Assets._Firebase.Google;
using Assets._Manager;
using Assets.GameQuest.Creeps.Views;

namespace _GUI._Daikon.HUD
{	
	public class HUDRespawn : HUDElement
	{
		private const float TimeTick = 1f;
		public dfLabel			counterLabel;
		public dfButton			shopButton;
		private int				timeInSeconds;
		private int				newTimeInSeconds;

		protected override void Start()
		{
			Hide();
		}

		public void ShowRespawn(float time)
		{
			newTimeInSeconds = (int)time;
			if (!IsVisible)
			{
				timeInSeconds = (int)time;
				// -1 means no correction is pending.
				newTimeInSeconds = -1;
				Show();
				StartCoroutine(Display());
			}
			if (!PersistentSingleton<GUIManager>.instance.GameLayout.HUDSummary.IsVisible)
			{
				shopButton.Show();
			}
		}
		private IEnumerator Display()
		{
			while (timeInSeconds > 0)
			{
				SetupTime(timeInSeconds);
				// The resurrect sound plays when one second is left, unless it is already playing.
				if (Mathf.FloorToInt(timeInSeconds) == 1 && !AudioManager.instance.IsGUIPlaying(GUIAudioEventCode.HERO_RESURRECT))
				{
					AudioManager.instance.PlayGUI(GUIAudioEventCode.HERO_RESURRECT);
				}
				yield return new WaitForSeconds(TimeTick);
				if (newTimeInSeconds >= 0 && newTimeInSeconds != timeInSeconds)
				{
					timeInSeconds = newTimeInSeconds;
					newTimeInSeconds = -1;
				}
				else
				{
					timeInSeconds --;					
					newTimeInSeconds = -1;
				}
				var hero = PersistentSingleton<GUIManager>.instance.GameLayout.HudPlayer.SelectedHero;
				// The countdown stops early if the selected hero is alive again, and then the
				// element hides.
				if (hero != null && hero.State != EntityState.Dead)
				{
					break;
				}
			}
			Hide();
		}

		private void SetupTime(int time)
		{
			counterLabel.Text = Mathf.FloorToInt(time).ToString();
		}
	}
}
