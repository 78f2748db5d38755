namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>What the server grants for a match, shown by the reward dialog.</summary>
    public class Reward
    {
    }
}
