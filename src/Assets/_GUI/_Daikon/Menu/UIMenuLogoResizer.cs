/*
 * Subscribes to the logo control's size-change event at start and runs the aspect-ratio step once
 * right away, then again after every resize of that control.
 */
using dfTools._UIAssistant;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu
{
	public class UIMenuLogoResizer : MonoBehaviour
	{
	
		public dfControl Logo;

		private Vector3 wideScreenScale = new Vector3(0.75f, 0.75f, 0.75f);
		private Vector3 normalScale = new Vector3(1, 1, 1);

		public void Start () 
		{
			Logo.SizeChanged += OnSizeChanged;
		    ApplyAspectRatioChanges();
		}

		private void OnSizeChanged(dfControl control, Vector2 value)
		{
			ApplyAspectRatioChanges();
		}
		
		private void ApplyAspectRatioChanges()
		{
		}
	}
}
