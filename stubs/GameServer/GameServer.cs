// Stand-in for the game's server (the account and profile service that the client library talks
// to). It keeps its users in memory and answers each call with the JSON the client reads. Items are
// granted from the game's item definitions (Resources/Data/Items.json beside the program).
using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>The heroes a new profile owns; it also gets one item of each definition.</summary>
        public static readonly string[] StarterHeroes = { "Troll", "Dryad", "IceMage" };

        public const int InventoryPages = 2, InventoryColumns = 8, InventoryRows = 7;

        public static readonly JArray ItemDefinitions = ReadItemDefinitions();

        private int _nextItemId = 1;

        private static JArray ReadItemDefinitions()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "Items.json");
            return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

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
                            ["Reagents"] = new JArray(ReagentTypes.Select(type => new JObject { ["Type"] = type, ["Quantity"] = 0 })),
                            ["Inventory"] = NewInventory(),
                            ["Heroes"] = new JObject(StarterHeroes.Select(hero => new JProperty(hero, new JArray())))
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

        /// <summary>One item of each definition, each at the first page and cell where it fits (else in the overflow).</summary>
        private JObject NewInventory()
        {
            bool[,,] taken = new bool[InventoryPages, InventoryColumns, InventoryRows];
            JArray items = new JArray(), overflow = new JArray();
            foreach (JObject definition in ItemDefinitions)
            {
                JObject item = (JObject)definition.DeepClone();
                item.Remove("Salvage");
                item["Id"] = (_nextItemId++).ToString();
                int w = (int)item["SizeX"], h = (int)item["SizeY"];
                var cell = (from page in Enumerable.Range(0, InventoryPages)
                            from y in Enumerable.Range(0, InventoryRows - h + 1)
                            from x in Enumerable.Range(0, InventoryColumns - w + 1)
                            where !(from i in Enumerable.Range(x, w) from j in Enumerable.Range(y, h) select taken[page, i, j]).Any(t => t)
                            select new { page, x, y }).FirstOrDefault();
                if (cell == null)
                {
                    item["IsInOverflow"] = true;
                    overflow.Add(item);
                    continue;
                }
                for (int i = cell.x; i < cell.x + w; i++)
                {
                    for (int j = cell.y; j < cell.y + h; j++)
                    {
                        taken[cell.page, i, j] = true;
                    }
                }
                item["PageNo"] = cell.page;
                item["PosX"] = cell.x;
                item["PosY"] = cell.y;
                items.Add(item);
            }
            return new JObject { ["PagesCount"] = InventoryPages, ["Items"] = items, ["OverflowItems"] = overflow };
        }

        /// <summary>Keeps the pages and cells the client sends ([{Id, PageNo, PosX, PosY}]); an overflow item joins the pages.</summary>
        public bool SaveItemsPosition(int userId, string positionsJson)
        {
            lock (Users)
            {
                JObject inventory = Profile(userId)?["Inventory"] as JObject;
                if (inventory == null)
                {
                    return false;
                }
                JArray items = (JArray)inventory["Items"];
                foreach (JObject position in JArray.Parse(positionsJson))
                {
                    JToken item = Take(items, (string)position["Id"]) ?? Take((JArray)inventory["OverflowItems"], (string)position["Id"]);
                    if (item != null)
                    {
                        item["PageNo"] = position["PageNo"];
                        item["PosX"] = position["PosX"];
                        item["PosY"] = position["PosY"];
                        item["IsInOverflow"] = false;
                        items.Add(item);
                    }
                }
                return true;
            }
        }

        /// <summary>Moves the item from the inventory onto an owned hero (the one it wore of that type goes back), or back.</summary>
        public bool EquipItem(int userId, string heroDefId, string itemId, bool equip)
        {
            lock (Users)
            {
                JObject profile = Profile(userId);
                JArray worn = profile?["Heroes"]?[heroDefId] as JArray;
                if (worn == null)
                {
                    return false;
                }
                JArray items = (JArray)profile["Inventory"]["Items"];
                JToken item = equip ? Take(items, itemId) ?? Take((JArray)profile["Inventory"]["OverflowItems"], itemId) : Take(worn, itemId);
                if (item == null)
                {
                    return false;
                }
                if (equip)
                {
                    JToken previous = worn.FirstOrDefault(i => (string)i["ItemType"] == (string)item["ItemType"]);
                    if (previous != null)
                    {
                        previous.Remove();
                        items.Add(previous);
                    }
                    item["IsInOverflow"] = false;
                    worn.Add(item);
                }
                else
                {
                    items.Add(item);
                }
                return true;
            }
        }

        /// <summary>Takes the item away (from the inventory or a hero), adds its definition's reagents to the profile and answers them.</summary>
        public string SalvageItem(int userId, string itemId)
        {
            lock (Users)
            {
                JObject profile = Profile(userId);
                if (profile == null)
                {
                    return null;
                }
                JArray[] places = new[] { (JArray)profile["Inventory"]["Items"], (JArray)profile["Inventory"]["OverflowItems"] }
                    .Concat(((JObject)profile["Heroes"]).Properties().Select(hero => (JArray)hero.Value)).ToArray();
                JToken item = places.Select(place => Take(place, itemId)).FirstOrDefault(found => found != null);
                if (item == null)
                {
                    return null;
                }
                JArray reagents = (JArray)ItemDefinitions.First(d => (string)d["DefId"] == (string)item["DefId"])["Salvage"];
                foreach (JToken reagent in reagents)
                {
                    JToken owned = profile["Reagents"].First(r => (string)r["Type"] == (string)reagent["Type"]);
                    owned["Quantity"] = (int)owned["Quantity"] + (int)reagent["Quantity"];
                }
                return reagents.ToString();
            }
        }

        private static JToken Take(JArray items, string id)
        {
            JToken item = items.FirstOrDefault(i => (string)i["Id"] == id);
            if (item != null)
            {
                item.Remove();
            }
            return item;
        }

        private JObject Profile(int userId)
        {
            return Find("UserId", userId.ToString())?["Profile"] as JObject;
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
                ["AccountExperience"] = profile["AccountExperience"] ?? 0,
                ["Avatar"] = profile["Avatar"] ?? "",
                ["MatchCount"] = profile["MatchCount"] ?? 0,
                ["Rank"] = profile["Rank"] ?? -1,
                ["TotalWins"] = profile.SelectToken("OverallMatchStatistics.TotalWins") ?? 0
            };
        }
    }
}
