using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;

/// <summary>
/// The friends panel beside the menus: the header shows and hides it with itself and disables it
/// while matchmaking. Its container holds a row per friend who is online or in a game (those in a
/// game at the bottom); clicking an online friend takes the friend into the party or out of it.
/// </summary>
public class UIMiniFriendsMenu : UIElement
{
    public static UIMiniFriendsMenu instance;

    public dfControl MiniFriendsMenuContainer;

    /// <summary>The row that each friend's row is made from.</summary>
    public MiniFriendActivity FriendItemPrefab;

    public int MaxPartySize = 2;

    public readonly List<XmppContact> Party = new List<XmppContact>();

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        XmppClient client = PersistentSingleton<XmppClient>.instance;
        client.OnAddContact += OnContactShown;
        client.OnXmppStatusReceived += OnContactShown;
        client.OnRemoveContact += OnRemoveContact;
        foreach (XmppContact contact in client.Contacts.Values)
        {
            OnContactShown(contact);
        }
    }

    /// <summary>The list starts closed.</summary>
    public void Init()
    {
        MiniFriendsMenuContainer.Hide();
    }

    /// <summary>The header's friends button opens the list or closes it.</summary>
    public void Toggle()
    {
        MiniFriendsMenuContainer.IsVisible = !MiniFriendsMenuContainer.IsVisible;
    }

    public void Enable()
    {
        Control.Enable();
    }

    public void Disable()
    {
        Control.Disable();
    }

    /// <summary>Only an online friend joins, while the party has room.</summary>
    public bool AddFriendToParty(XmppContact contact, XmppStatus status)
    {
        if (status != XmppStatus.Online || (!Party.Contains(contact) && Party.Count >= MaxPartySize))
        {
            return false;
        }
        if (!Party.Contains(contact))
        {
            Party.Add(contact);
        }
        return true;
    }

    public void RemoveFriendFromParty(XmppContact contact)
    {
        Party.Remove(contact);
    }

    public void PutItemOnBottom(dfControl item)
    {
        if (item.Parent == MiniFriendsMenuContainer)
        {
            MiniFriendsMenuContainer.RemoveControl(item, false);
            MiniFriendsMenuContainer.AddControl(item);
        }
    }

    private MiniFriendActivity FindRow(XmppContact contact)
    {
        return MiniFriendsMenuContainer.Controls.Select(c => c.GetComponent<MiniFriendActivity>()).FirstOrDefault(row => row != null && row.User == contact);
    }

    /// <summary>A friend who is added or comes online gets a row; one who goes offline leaves the party.</summary>
    private void OnContactShown(XmppContact contact)
    {
        if (contact.Status == XmppStatus.Offline)
        {
            RemoveFriendFromParty(contact);
            return;
        }
        if (FindRow(contact) != null)
        {
            return;
        }
        MiniFriendActivity row = MiniFriendsMenuContainer.AddPrefab(FriendItemPrefab.gameObject).GetComponent<MiniFriendActivity>();
        row.gameObject.SetActive(true);
        row.Setup(contact, this, Party.Contains(contact));
    }

    private void OnRemoveContact(XmppContact contact)
    {
        RemoveFriendFromParty(contact);
        MiniFriendActivity row = FindRow(contact);
        if (row != null)
        {
            MiniFriendsMenuContainer.RemoveControl(row.Control, true);
        }
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnAddContact -= OnContactShown;
            PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived -= OnContactShown;
            PersistentSingleton<XmppClient>.instance.OnRemoveContact -= OnRemoveContact;
        }
    }
}
