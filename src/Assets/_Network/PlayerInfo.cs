namespace Assets._Network
{
    /// <summary>A player in the room: the room's number for the player, and the name.</summary>
    public class PlayerInfo
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
