namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The player's out-of-game profile as the server answers it.</summary>
    public class UserProfile
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }
    }
}
