// Stand-in for the game's server (the account and profile service that the client library talks
// to). It keeps its users in memory and answers each call with the JSON the client reads.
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

        private JObject Find(string field, string value)
        {
            return Users.Children<JObject>().FirstOrDefault(u => !string.IsNullOrEmpty(value) && (string)u[field] == value);
        }

        /// <summary>Answers the profiles of the users with these names (unknown names left out), as a JSON array.</summary>
        public string GetUserProfiles(string[] usernames)
        {
            lock (Users)
            {
                return new JArray(Users.Children<JObject>().Where(u => usernames.Contains((string)u["Username"])).Select(u => u["Profile"])).ToString();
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
    }
}
