using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;

/// <summary>
/// The game's chat client: the player's friends (the roster, by name). Once the roster is known,
/// the friends' profiles come from the game server and the listeners are told.
/// </summary>
public class XmppClient : PersistentSingleton<XmppClient>
{
    public static int MaxNumberOfContacts = 100;

    public readonly Dictionary<string, XmppContact> Contacts = new Dictionary<string, XmppContact>();

    public event Action<List<XmppContact>> OnUserProfilesSetup;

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

    public void DownloadUserProfiles()
    {
        ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
        List<string> names = Contacts.Keys.ToList();
        manager.Optimal(() => manager.UserService.GetUserProfilesByNames(names), OnUserProfilesRecieve, null);
    }

    private void OnUserProfilesRecieve(object result, AsyncTask task)
    {
        XmppContact contact;
        foreach (UserProfileDTO profile in (result as List<UserProfileDTO>) ?? new List<UserProfileDTO>())
        {
            if (Contacts.TryGetValue(profile.Username, out contact))
            {
                contact.UserProfileDTO = profile;
            }
        }
        if (OnUserProfilesSetup != null)
        {
            OnUserProfilesSetup(Contacts.Values.ToList());
        }
    }
}
