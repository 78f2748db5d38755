namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>Another player's public profile, as scoreboards and friends lists show it.</summary>
    public class UserProfileDTO
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        public int AccountExperience { get; set; }

        public string Avatar { get; set; }

        public int MatchCount { get; set; }

        /// <summary>-1 while the player has no rank.</summary>
        public int Rank { get; set; }

        public int TotalWins { get; set; }
    }
}
