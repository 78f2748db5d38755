namespace Assets._Client.Manager
{
    /// <summary>A player of the room, who sends the commands of a hero.</summary>
    public interface IPlayer
    {
    }
}
