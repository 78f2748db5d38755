using System;
using Galmetec.ServerEngine.Client.Model;

public enum XmppStatus
{
    Offline,
    Online,
    Playing
}

/// <summary>A player in the chat client's lists (a friend or an invitation), one object per player.</summary>
public class XmppContact
{
    public int ID { get; set; }

    public string Name { get; set; }

    public XmppStatus Status { get; set; }

    /// <summary>When the player's presence last changed.</summary>
    public DateTime? LastActivity { get; set; }

    /// <summary>The player's profile, once looked up on the game server.</summary>
    public UserProfileDTO UserProfileDTO { get; set; }
}
