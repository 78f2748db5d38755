namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The account as the server keeps it.</summary>
    public class User
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public string DeviceId { get; set; }

        public string GameCenterId { get; set; }

        public string GooglePlayId { get; set; }
    }
}
