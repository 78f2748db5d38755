namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>Another player's public profile, as the server answers it.</summary>
    public class UserProfileDTO
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        public string Avatar { get; set; }
    }
}
