/*
 * Hidden at start. Show compares the game manager's winner with the local hero's team, reveals the
 * victory or defeat sprite and plays the matching announcer line. A winner of Team.None shows
 * neither sprite.
 */
using Assets;
using Assets._Client;
using Assets._Controllable.BasicEntity._Ai;
using Assets._Firebase.Google;
using Assets._Manager;
using Assets._Photon;
using Assets.game;
using UnityEngine;

namespace _GUI._Daikon.HUD
{	
	public class HUDScore : HUDElement
	{
		public dfSprite victory;
		public dfSprite defeat;

		protected override void Start()
		{
			Hide();
		}

		public override void Show()
		{
			base.Show();

			if (Singleton<GameManager>.instance.Winner == PlayerManager.instance.LocalHeroTeam)
			{
				victory.IsVisible = true;
				defeat.IsVisible = false;
				// The losing sprite's object is deactivated as well as hidden.
				defeat.gameObject.SetActive(false);
				AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.VICTORY);
			}
			else if (Singleton<GameManager>.instance.Winner != Team.None)
			{
				victory.IsVisible = false;
				defeat.IsVisible = true;
				victory.gameObject.SetActive(false);
				AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.DEFEAT);
			}
			else
			{
				victory.IsVisible = false;
				defeat.IsVisible = false;
				victory.gameObject.SetActive(false);
			}
		}

	}
}
