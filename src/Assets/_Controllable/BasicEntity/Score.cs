namespace Assets._Controllable.BasicEntity
{
    /// <summary>A hero's kills, deaths and assists in the match.</summary>
    public class Score
    {
        public int Kills;
        public int Deaths;
        public int Assists;
    }
}
