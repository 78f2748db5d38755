using System.Collections.Generic;
using System.Linq;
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

        public User LoginBySocialId(string socialId, bool gameCenter)
        {
            return Read<User>(GameServer.Instance.LoginBySocialId(gameCenter ? "GameCenterId" : "GooglePlayId", socialId));
        }

        public User SetGameCenterId(int userId, string gameCenterId)
        {
            return Read<User>(GameServer.Instance.SetSocialId(userId, "GameCenterId", gameCenterId));
        }

        public User SetGooglePlayId(int userId, string googlePlayId)
        {
            return Read<User>(GameServer.Instance.SetSocialId(userId, "GooglePlayId", googlePlayId));
        }

        public bool IsGameCenterIDExist(string gameCenterId)
        {
            return GameServer.Instance.HasUser("GameCenterId", gameCenterId);
        }

        public bool IsGooglePlayIdExist(string googlePlayId)
        {
            return GameServer.Instance.HasUser("GooglePlayId", googlePlayId);
        }

        public bool IsUserDeviceIDExist(List<string> deviceIds)
        {
            return deviceIds.Any(id => GameServer.Instance.HasUser("DeviceId", id));
        }

        /// <summary>The profiles of the players with these names (the friends' profiles, a search).</summary>
        public List<UserProfileDTO> GetUserProfilesByNames(List<string> usernames)
        {
            return Read<List<UserProfileDTO>>(GameServer.Instance.GetUserProfilesByNames(usernames));
        }

        public bool SetAvatar(int userId, string avatarId)
        {
            return GameServer.Instance.SetAvatar(userId, avatarId);
        }

        /// <summary>The item's reagents, now added to the profile's; null when the server has no such item.</summary>
        public List<Reagent> SalvageItem(int userId, string itemId)
        {
            return Read<List<Reagent>>(GameServer.Instance.SalvageItem(userId, itemId));
        }

        public bool SaveItemsPosition(int userId, List<Item> items)
        {
            return GameServer.Instance.SaveItemsPosition(userId, JsonConvert.SerializeObject(items.Select(i => new { i.Id, i.PageNo, i.PosX, i.PosY })));
        }

        /// <summary>Puts the item on the hero (equip) or takes it back to the inventory.</summary>
        public bool EquipItem(int userId, string heroDefId, string itemId, bool equip)
        {
            return GameServer.Instance.EquipItem(userId, heroDefId, itemId, equip);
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
