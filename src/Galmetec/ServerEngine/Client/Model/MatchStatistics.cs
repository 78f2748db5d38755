namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>A player's results over the matches played.</summary>
    public class MatchStatistics
    {
        public int TotalWins { get; set; }
    }
}
