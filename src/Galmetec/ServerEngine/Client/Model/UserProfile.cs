using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Threading;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The player's out-of-game profile as the server answers it.</summary>
    public class UserProfile
    {
        /// <summary>The best rank (the smallest number) and the lowest one.</summary>
        public static int MaxRank = 1;

        public static int MinRank = 25;

        /// <summary>Experience to gain per account level.</summary>
        public const int AccountLevelExperience = 500;

        public static event Action<int> OnReagentsChange;

        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        public int AccountExperience { get; set; }

        /// <summary>The avatar's id; empty for the default one.</summary>
        public string Avatar { get; set; }

        public List<Reagent> Reagents { get; set; }

        public Inventory Inventory { get; set; }

        /// <summary>The heroes the player owns, each with the items it wears.</summary>
        public Dictionary<string, List<Item>> Heroes { get; set; }

        /// <summary>The experience an account has when it reaches the level: level 1 at 0, then 500 more per level.</summary>
        public static int GetAccountLevelExpRequired(int level)
        {
            return (level - 1) * AccountLevelExperience;
        }

        /// <summary>Adds the quantities to the reagents of the same type.</summary>
        public void SumReagents(List<Reagent> reagents)
        {
            foreach (Reagent reagent in reagents)
            {
                Reagents.First(r => r.Type == reagent.Type).Quantity += reagent.Quantity;
            }
        }

        public int GetCurrentAccountExperience()
        {
            return AccountExperience;
        }

        public int MatchCount { get; set; }

        public MatchStatistics OverallMatchStatistics { get; set; } = new MatchStatistics();

        /// <summary>-1 while the player has no rank.</summary>
        public int Rank { get; set; } = -1;

        /// <summary>The days in a row the player has logged in, today's login included.</summary>
        public int ConsecutiveLogins { get; set; }

        /// <summary>Set by the server when this login granted the daily reward.</summary>
        public bool NewRewardGranted { get; set; }

        /// <summary>Sends the avatar chosen to the server; done gets whether it was kept.</summary>
        public void SyncAvatarChange(string avatarId, Action<bool> done)
        {
            int userId = UserId;
            ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
            manager.Optimal(() => manager.UserService.SetAvatar(userId, avatarId), (result, t) =>
            {
                bool success = result is bool && (bool)result;
                if (success)
                {
                    Avatar = avatarId;
                }
                done(success);
            }, null);
        }
    }
}
