using System;

namespace Assets.maps
{
	/// <summary>A map of the game: its name and the mode its matches are played in.</summary>
	[Serializable]
	public class Map
	{
		public string name;
		public GameMode gameMode;
	}
}
