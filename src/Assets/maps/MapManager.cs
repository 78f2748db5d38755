namespace Assets.maps
{
	/// <summary>The map the match is played on: the one loaded last.</summary>
	public class MapManager : Singleton<MapManager>
	{
		public Map LastLoadedMap = new Map();
	}
}
