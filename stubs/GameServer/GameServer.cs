// Stand-in for the game's server (the account and profile service that the client library talks
// to). It keeps its users in memory and answers each call with the JSON the client reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class GameServer
    {
        public static GameServer Instance = new GameServer();

        public readonly JArray Users = new JArray();

        /// <summary>The reagents every profile holds, each with its quantity.</summary>
        public static readonly string[] ReagentTypes = { "Earth", "Water", "Air", "Thunder", "Fire" };
        /// <summary>Reagents of each kind granted on the first login of the nth day in a row (7 and on: the last).</summary>
        public static readonly int[] DailyRewardReagents = { 10, 15, 20, 20, 20, 20, 20 };

        public const int BonusReagents = 5;

        public const int ScoreboardSize = 30;

        public static void Reset()
        {
            Instance = new GameServer();
        }

        /// <summary>
        /// Finds the user by name (or, without a name, by device id) or creates it, and answers
        /// the user's account.
        /// </summary>
        public string LoginByDeviceId(string deviceId, string name)
        {
            lock (Users)
            {
                JObject user = Users.Children<JObject>().FirstOrDefault(u => name != null ? (string)u["Username"] == name : (string)u["DeviceId"] == deviceId);
                if (user == null)
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        return null;
                    }
                    int id = Users.Count + 1;
                    user = new JObject
                    {
                        ["UserId"] = id,
                        ["Username"] = name,
                        ["DeviceId"] = deviceId,
                        ["Profile"] = new JObject
                        {
                            ["UserId"] = id, ["Username"] = name, ["AccountLevel"] = 1, ["AccountExperience"] = 0, ["Avatar"] = "",
                            ["Reagents"] = new JArray(ReagentTypes.Select(type => new JObject { ["Type"] = type, ["Quantity"] = 0 }))
                        }
                    };
                    Users.Add(user);
                }
                GrantDailyReward(user);
                return user.ToString();
            }
        }

        /// <summary>Whether a user has this value in the field (DeviceId, GameCenterId, GooglePlayId).</summary>
        public bool HasUser(string field, string value)
        {
            lock (Users)
            {
                return Find(field, value) != null;
            }
        }

        /// <summary>Answers the account of the user with this social id (field GameCenterId or GooglePlayId).</summary>
        public string LoginBySocialId(string field, string socialId)
        {
            lock (Users)
            {
                JObject user = Find(field, socialId);
                return user == null ? null : user.ToString();
            }
        }

        /// <summary>Links a social id to the user and answers the account; an unknown user is refused.</summary>
        public string SetSocialId(int userId, string field, string socialId)
        {
            lock (Users)
            {
                JObject user = Find("UserId", userId.ToString());
                if (user == null)
                {
                    return null;
                }
                user[field] = socialId;
                return user.ToString();
            }
        }

        public string GetUserProfile(int userId)
        {
            lock (Users)
            {
                JObject user = Users.Children<JObject>().FirstOrDefault(u => (int)u["UserId"] == userId);
                return user == null ? null : user["Profile"].ToString();
            }
        }

        /// <summary>
        /// The first login of a day continues the streak when the last login was the day before
        /// (else starts a new one) and grants that day's reagents; the profile tells whether this
        /// login did.
        /// </summary>
        private static void GrantDailyReward(JObject user)
        {
            JObject profile = (JObject)user["Profile"];
            DateTime today = DateTime.UtcNow.Date;
            DateTime? last = (DateTime?)user["LastLoginDay"];
            bool granted = last != today;
            if (granted)
            {
                int streak = last == today.AddDays(-1) ? (int?)profile["ConsecutiveLogins"] + 1 ?? 1 : 1;
                profile["ConsecutiveLogins"] = streak;
                AddReagents(profile, DailyRewardReagents[Math.Min(streak, DailyRewardReagents.Length) - 1]);
            }
            profile["NewRewardGranted"] = granted;
            user["LastLoginDay"] = today;
        }

        private static void AddReagents(JObject profile, int quantity)
        {
            foreach (JToken reagent in profile["Reagents"] ?? new JArray())
            {
                reagent["Quantity"] = (int)reagent["Quantity"] + quantity;
            }
        }

        /// <summary>A bonus of each type is granted once a day: true when granted, false when already.</summary>
        public string AddBonusReagents(int userId, string bonusType)
        {
            lock (Users)
            {
                JObject user = Find("UserId", userId.ToString());
                if (user == null)
                {
                    return null;
                }
                DateTime today = DateTime.UtcNow.Date;
                bool granted = (DateTime?)user["Bonus" + bonusType] != today;
                if (granted)
                {
                    user["Bonus" + bonusType] = today;
                    AddReagents((JObject)user["Profile"], BonusReagents);
                }
                return granted ? "true" : "false";
            }
        }

        /// <summary>Keeps the avatar chosen in the user's profile; an unknown user is refused.</summary>
        public bool SetAvatar(int userId, string avatarId)
        {
            lock (Users)
            {
                JObject user = Find("UserId", userId.ToString());
                if (user == null)
                {
                    return false;
                }
                user["Profile"]["Avatar"] = avatarId;
                return true;
            }
        }

        /// <summary>The players who hold that rank, the most wins first.</summary>
        public string GetScoreboardTopByRank(int rank)
        {
            lock (Users)
            {
                return new JArray(Users.Children<JObject>().Select(Dto).Where(dto => (int)dto["Rank"] == rank)
                    .OrderByDescending(dto => (int)dto["TotalWins"]).Take(ScoreboardSize)).ToString();
            }
        }

        public string GetUserProfilesByNames(List<string> usernames)
        {
            lock (Users)
            {
                return new JArray(Users.Children<JObject>().Where(u => usernames.Contains((string)u["Username"])).Select(Dto)).ToString();
            }
        }

        private JObject Find(string field, string value)
        {
            return Users.Children<JObject>().FirstOrDefault(u => !string.IsNullOrEmpty(value) && (string)u[field] == value);
        }

        private static JObject Dto(JObject user)
        {
            JToken profile = user["Profile"];
            return new JObject
            {
                ["UserId"] = profile["UserId"],
                ["Username"] = profile["Username"],
                ["AccountLevel"] = profile["AccountLevel"],
                ["Avatar"] = profile["Avatar"] ?? "",
                ["MatchCount"] = profile["MatchCount"] ?? 0,
                ["Rank"] = profile["Rank"] ?? -1,
                ["TotalWins"] = profile.SelectToken("OverallMatchStatistics.TotalWins") ?? 0
            };
        }
    }
}
