namespace QuickgameData
{
    /// <summary>The kind of room a match is played in; the Bots rooms fill up with AI heroes.</summary>
    public enum RoomTag
    {
        None,
        BotsCompetitive,
        BotsBalanced,
        BotsHardcore
    }
}
