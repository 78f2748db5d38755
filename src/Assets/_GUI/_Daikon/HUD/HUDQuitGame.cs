/*
 * Hidden at start; Show opens the quit-confirmation popup with yes and no handlers, where yes
 * raises onQuit for any subscribers and then asks the game manager to quit, and no hides this
 * element.
 */
using System;
using UnityEngine;
using _GUI._Daikon.Popup;

namespace Assets._GUI._Daikon.HUD
{
	public class HUDQuitGame : global::_GUI._Daikon.HUD.HUDElement
	{
		
		private bool wasVisible;
		public static event Action	onQuit;

		protected override void Start (){
			Hide();
		}		

		public void OnNoClick()
		{
			Hide();
		}

		public void OnYesClick()
		{
			if (onQuit != null)
			{
				onQuit();
			}
			Singleton<global::Assets.game.GameManager>.instance.QuitGame();
		}

		public override void Show()
		{
			wasVisible = IsVisible;
			base.Show();
			UIDialog.OnButtonClick[] onClicks = new UIDialog.OnButtonClick[]
			{
				OnYesClick,
				OnNoClick,
			};
			UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, onClicks, false, false);
		}
	}
}
