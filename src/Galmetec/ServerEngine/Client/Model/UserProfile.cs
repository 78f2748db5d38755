using System;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The player's out-of-game profile as the server answers it.</summary>
    public class UserProfile
    {
        /// <summary>The best rank: rank numbers grow from MaxRank to MinRank, the last one.</summary>
        public static int MaxRank = 1;

        public static int MinRank = 20;

        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        public string Avatar { get; set; }

        public int MatchCount { get; set; }

        public MatchStatistics OverallMatchStatistics { get; set; } = new MatchStatistics();

        /// <summary>-1 while the player has no rank.</summary>
        public int Rank { get; set; } = -1;

        /// <summary>The days in a row the player has logged in, today's login included.</summary>
        public int ConsecutiveLogins { get; set; }

        /// <summary>Set by the server when this login granted the daily reward.</summary>
        public bool NewRewardGranted { get; set; }

        /// <summary>Sends the chosen avatar to the server; done(false) when it refused.</summary>
        public void SyncAvatarChange(string avatarId, Action<bool> done)
        {
            ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
            manager.Optimal(() => manager.UserService.SetAvatar(UserId, avatarId), (result, task) =>
            {
                bool synced = result is bool && (bool)result;
                if (synced)
                {
                    Avatar = avatarId;
                }
                done(synced);
            }, null);
        }
    }
}
