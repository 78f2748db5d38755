/// <summary>How a match is won: conquest (a team that runs out of tickets loses) or death match (kill points).</summary>
public enum GameMode
{
    ConquestPoint,
    DeathMatch
}
