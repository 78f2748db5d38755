using Galmetec.ServerEngine.Client.Model;
using GameServerStandIn;
using Newtonsoft.Json;

namespace Galmetec.ServerEngine.Client
{
    /// <summary>The server's account calls; each answers null when the server refuses.</summary>
    public class UserService
    {
        public User LoginByDeviceId(string deviceId, string name)
        {
            return Read<User>(GameServer.Instance.LoginByDeviceId(deviceId, name));
        }

        public UserProfile GetUserProfile(int userId)
        {
            return Read<UserProfile>(GameServer.Instance.GetUserProfile(userId));
        }

        private static T Read<T>(string json) where T : class
        {
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
