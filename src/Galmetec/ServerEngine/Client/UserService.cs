using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;
using GameServerStandIn;
using Newtonsoft.Json;
using Pathfinding.Serialization.JsonFx;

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

        public List<UserProfileDTO> GetUserProfilesByNames(List<string> usernames)
        {
            return Read<List<UserProfileDTO>>(GameServer.Instance.GetUserProfilesByNames(usernames));
        }

        public bool SetAvatar(int userId, string avatarId)
        {
            return GameServer.Instance.SetAvatar(userId, avatarId);
        }

        /// <summary>False when the server has already granted this bonus today.</summary>
        public bool? AddBonusReagents(int userId, string bonusType)
        {
            return Read<bool?>(GameServer.Instance.AddBonusReagents(userId, bonusType));
        }

        internal static T Read<T>(string json)
        {
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json, JsonFxContractResolver.Settings);
        }
    }
}
