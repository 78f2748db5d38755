using System;

namespace Assets.gui
{
	/// <summary>A step of the HUD walkthrough: the HUD element to point out, its text and how long.</summary>
	[Serializable]
	public class GUITutorialSelection
	{
		public float selectionTime;
		public string text;
		public string hudElementName;
	}
}
