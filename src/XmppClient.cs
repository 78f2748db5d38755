using System.Collections.Generic;

/// <summary>The game's chat client: the player's friends (the roster, by name) and the friend invitations it sent.</summary>
public class XmppClient : PersistentSingleton<XmppClient>
{
    public readonly Dictionary<string, XmppContact> Contacts = new Dictionary<string, XmppContact>();

    private readonly HashSet<string> _invited = new HashSet<string>();

    public bool HasUserInContacts(string name)
    {
        return Contacts.ContainsKey(name);
    }

    public bool IsUserInvitedToFriends(string name)
    {
        return _invited.Contains(name);
    }

    public void Invite(string name)
    {
        _invited.Add(name);
    }
}
