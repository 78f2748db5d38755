namespace Galmetec.ServerEngine.Client.Model
{
    public enum ReagentType
    {
        Earth,
        Water,
        Air,
        Thunder,
        Fire
    }

    /// <summary>An amount of one kind of reagent, the game's currency.</summary>
    public class Reagent
    {
        public string Type { get; set; }
    }
}
