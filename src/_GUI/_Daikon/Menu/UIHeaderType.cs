namespace _GUI._Daikon.Menu
{
    /// <summary>What the header shows: the player's panel or the matchmaking panel.</summary>
    public enum UIHeaderType
    {
        Player,
        Matchmaking
    }
}
