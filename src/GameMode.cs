/// <summary>How a map's match is won.</summary>
public enum GameMode
{
	ConquestPoint,
	DeathMatch
}
