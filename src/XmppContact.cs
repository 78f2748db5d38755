using Galmetec.ServerEngine.Client.Model;

/// <summary>A friend on the player's chat roster, with the public profile the game server gave.</summary>
public class XmppContact
{
    public string Name;

    public UserProfileDTO UserProfileDTO;
}
