/*
 * State lives in three places: Contacts keyed by name, Invitations, and _invited. Disconnect
 * clears all three; it runs before each new login and on destroy. The chat server reports changes
 * through the IChatListener methods, each of which raises its event. New contacts get their
 * profiles fetched asynchronously through LoadProfiles. Start subscribes before checking for a
 * profile, so a profile that already exists is handled at once and later ones arrive through the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using XmppStandIn;

/// <summary>
/// The game's chat client. Once the player's profile arrives it logs in to the chat server under
/// the player's name and keeps the roster (the friends with their presence), the invitations to
/// answer and the ones sent, and looks the players' profiles up on the game server. The player
/// shows as in game while a match is played.
/// </summary>
public class XmppClient : PersistentSingleton<XmppClient>, IChatListener
{
    public static int MaxNumberOfContacts = 50;

    public readonly Dictionary<string, XmppContact> Contacts = new Dictionary<string, XmppContact>();

    /// <summary>The players who invited the player to become friends, waiting for an answer.</summary>
    public readonly List<XmppContact> Invitations = new List<XmppContact>();

    /// <summary>
    /// Names this player has asked to be friends, kept so Invite does not ask twice. A name is
    /// dropped when the server adds it to or removes it from the roster.
    /// </summary>
    private readonly List<string> _invited = new List<string>();
    /// <summary>
    /// Null while logged out; Invite and presence updates do nothing then.
    /// </summary>
    private string _username;

    public event Action<XmppContact> OnXmppStatusReceived;
    public event Action<XmppContact> OnLastActivityChange;
    public event Action<XmppContact> OnAddContact;
    public event Action<XmppContact> OnRemoveContact;
    public event Action onInvitationsChange;
    public event Action<List<XmppContact>> OnUserProfilesSetup;

    private void Start()
    {
        PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += OnUserProfileRecieve;
        PersistentSingleton<GameStateManager>.instance.onStateChanged += OnStateChanged;
        // The profile may have arrived before Start subscribed to the event.
        if (ServiceManager.OutGameUserProfile != null)
        {
            OnUserProfileRecieve(ServiceManager.OutGameUserProfile);
        }
    }

    private void OnUserProfileRecieve(UserProfile profile)
    {
        // The same user again keeps the current session. A different user logs the previous one
        // out and clears every list first.
        if (profile.Username == _username)
        {
            return;
        }
        Disconnect();
        _username = profile.Username;
        ChatServer.Instance.Login(_username, this);
        foreach (string name in ChatServer.Instance.Roster(_username))
        {
            AddContact(NewContact(name));
        }
        // Each pending request becomes a contact built by NewContact.
        Invitations.AddRange(ChatServer.Instance.Requests(_username).Select(NewContact));
        _invited.AddRange(ChatServer.Instance.SentRequests(_username));
        // One profile request covers friends and invitations together.
        LoadProfiles(Contacts.Values.Concat(Invitations).ToList());
        if (onInvitationsChange != null)
        {
            onInvitationsChange();
        }
    }

    private void OnStateChanged(GameStateType state)
    {
        // Only these two states change the presence; any other state keeps the last one set.
        if (_username != null && (state == GameStateType.PlayingGame || state == GameStateType.MainMenu))
        {
            ChatServer.Instance.SetPresence(_username, state == GameStateType.PlayingGame ? Presence.Playing : Presence.Online);
        }
    }

    public void Invite(string username)
    {
        // Skipped when logged out, already invited, or already a friend. A pending invitation from
        // that user does not stop the request.
        if (_username != null && !IsUserInvitedToFriends(username) && !HasUserInContacts(username))
        {
            _invited.Add(username);
            ChatServer.Instance.Subscribe(_username, username);
        }
    }

    public void AcceptInvitation(XmppContact contact)
    {
        // Contacts is not changed here; a contact is added only at login or in OnRosterAdd.
        Invitations.Remove(contact);
        ChatServer.Instance.Approve(_username, contact.Name);
        if (onInvitationsChange != null)
        {
            onInvitationsChange();
        }
    }

    public void RejectInvitation(XmppContact contact)
    {
        Invitations.Remove(contact);
        ChatServer.Instance.Deny(_username, contact.Name);
        if (onInvitationsChange != null)
        {
            onInvitationsChange();
        }
    }

    public void DeleteFriend(XmppContact contact)
    {
        // Contacts is not changed here; the entry leaves only in OnRosterRemove.
        ChatServer.Instance.Remove(_username, contact.Name);
    }

    public bool IsUserInvitedToFriends(string username)
    {
        return _invited.Contains(username);
    }

    public bool HasUserInContacts(string username)
    {
        return Contacts.ContainsKey(username);
    }

    /// <summary>The friend of that name; null if the player is no friend.</summary>
    public XmppContact GetFriendFromList(string username)
    {
        XmppContact contact;
        // A null username throws ArgumentNullException from the dictionary.
        return Contacts.TryGetValue(username, out contact) ? contact : null;
    }

    private XmppContact NewContact(string name)
    {
        return new XmppContact
        {
            ID = ChatServer.Instance.GetId(name),
            Name = name,
            // The server's presences are in the order of the statuses.
            Status = (XmppStatus)ChatServer.Instance.GetPresence(name),
            LastActivity = ChatServer.Instance.GetLastActivity(name)
        };
    }

    private void AddContact(XmppContact contact)
    {
        // The indexer replaces an existing contact of the same name, and OnAddContact is still
        // raised.
        Contacts[contact.Name] = contact;
        if (OnAddContact != null)
        {
            OnAddContact(contact);
        }
    }

    /// <summary>Looks the players' profiles up on the game server; OnUserProfilesSetup hands them on.</summary>
    private void LoadProfiles(List<XmppContact> contacts)
    {
        ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
        // The callback casts the result. Anything that is not a List<UserProfileDTO>, such as a
        // null result, ends without the event.
        manager.Optimal(() => manager.UserService.GetUserProfilesByNames(contacts.Select(c => c.Name).ToList()), (result, t) =>
        {
            List<UserProfileDTO> profiles = result as List<UserProfileDTO>;
            if (profiles == null)
            {
                return;
            }
            foreach (XmppContact contact in contacts)
            {
                // A contact whose name has no matching profile gets null.
                contact.UserProfileDTO = profiles.FirstOrDefault(p => p.Username == contact.Name);
            }
            if (OnUserProfilesSetup != null)
            {
                OnUserProfilesSetup(contacts);
            }
        }, null);
    }

    void IChatListener.OnPresence(string user, Presence presence)
    {
        // Presence changes of players who are not friends are ignored.
        XmppContact contact = GetFriendFromList(user);
        if (contact == null)
        {
            return;
        }
        // The cast relies on the same order as in NewContact.
        contact.Status = (XmppStatus)presence;
        contact.LastActivity = ChatServer.Instance.GetLastActivity(user);
        if (OnXmppStatusReceived != null)
        {
            OnXmppStatusReceived(contact);
        }
        if (OnLastActivityChange != null)
        {
            OnLastActivityChange(contact);
        }
    }

    void IChatListener.OnRosterAdd(string user, Presence presence)
    {
        // Being on the roster ends the pending invite. The new contact's status is read from the
        // server in NewContact, not from the presence argument.
        _invited.Remove(user);
        XmppContact contact = NewContact(user);
        AddContact(contact);
        LoadProfiles(new List<XmppContact> { contact });
    }

    void IChatListener.OnRosterRemove(string user)
    {
        // Clears a pending invite even when the user was not in Contacts.
        _invited.Remove(user);
        XmppContact contact = GetFriendFromList(user);
        if (contact != null)
        {
            Contacts.Remove(user);
            if (OnRemoveContact != null)
            {
                OnRemoveContact(contact);
            }
        }
    }

    void IChatListener.OnSubscribe(string user)
    {
        XmppContact contact = NewContact(user);
        // No duplicate check: the same user subscribing twice is listed twice.
        Invitations.Add(contact);
        LoadProfiles(new List<XmppContact> { contact });
        if (onInvitationsChange != null)
        {
            onInvitationsChange();
        }
    }

    private void Disconnect()
    {
        if (_username != null)
        {
            ChatServer.Instance.Logout(_username);
        }
        // The lists are cleared even when no user was logged in.
        _username = null;
        Contacts.Clear();
        Invitations.Clear();
        _invited.Clear();
    }

    protected override void OnDestroy()
    {
        // Only the live instance cleans up, so destroying another instance leaves the current
        // login alone.
        if (instance == this)
        {
            Disconnect();
            // Either manager may already be gone by now, so each is checked before unsubscribing.
            if (PersistentSingleton<ServiceManager>.instance != null)
            {
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= OnUserProfileRecieve;
            }
            if (PersistentSingleton<GameStateManager>.instance != null)
            {
                PersistentSingleton<GameStateManager>.instance.onStateChanged -= OnStateChanged;
            }
        }
        base.OnDestroy();
    }
}
