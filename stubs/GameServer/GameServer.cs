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
                        ["Profile"] = new JObject { ["UserId"] = id, ["Username"] = name, ["AccountLevel"] = 1 }
                    };
                    Users.Add(user);
                }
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
    }
}
