/*
 * Shows a text message for the given number of seconds, or until it is hidden when the time is
 * positive infinity. Update hides it once the deadline passes, and Hide clears the text.
 */
using UnityEngine;

namespace _GUI._Daikon.HUD
{
	public class HUDQuickMessage : HUDElement 
	{
		public dfLabel		labelMessage;
		
		private float hideTime;
		
		protected override void Start (){
			Hide();
		}

		public void Show(float time, string message) 
		{
			if (time != float.PositiveInfinity)
			{
				hideTime = Time.time + time;
			}
			else
			{
				hideTime = float.PositiveInfinity;
			}
			labelMessage.Text = message;
			base.Show();
		}

		public override void Hide()
		{
			labelMessage.Text = string.Empty;
			base.Hide();
		}
		
		private void Update()
		{
			if (!IsVisible)
			{
				return;
			}
			
			if (hideTime < Time.time && labelMessage.Text.Length > 0)
			{
				Hide();
			}
		}
	}
}
