using Assets._Client;

namespace Assets._Network
{
    /// <summary>
    /// Where the room's players sit: in the order they joined, one to the West team, one to the
    /// East, slot after slot (a cooperative game puts them all in the West); with bots, a bot
    /// takes each free slot.
    /// </summary>
    public static class RoomLobbyLogic
    {
        public const int SlotsPerTeam = 3;

        public static readonly string[] BotNames = { "Bot Arden", "Bot Brisk", "Bot Corvin", "Bot Dagny", "Bot Eskil", "Bot Fenna" };

        public static PlayerInfo GetPlayerInSlot(Room room, Team team, int slot)
        {
            int index = room.IsCoop ? (team == Team.West ? slot : -1) : slot * 2 + (team == Team.West ? 0 : 1);
            return index >= 0 && index < room.Players.Count ? room.Players[index] : null;
        }

        public static bool IsSlotOccupiedByBot(Team team, int slot)
        {
            Room room = NetworkManager.instance.CurrentRoom;
            return room != null && room.HasBots && GetPlayerInSlot(room, team, slot) == null;
        }

        public static string GetBotNameForTeamAndSlot(Team team, int slot)
        {
            return BotNames[(team == Team.East ? SlotsPerTeam : 0) + slot];
        }
    }
}
