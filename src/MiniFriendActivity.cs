/*
 * Compact friend entry inside a UIMiniFriendsMenu for picking online friends for a party. A click
 * toggles membership through the parent menu, which may refuse an add. XmppClient status events
 * refresh the icons; a friend who starts playing is dropped from the party and moved to the
 * bottom, and the entry is detached when the friend goes offline. Setup must run before clicks or
 * events, since both use the stored contact and parent menu.
 */
using _GUI._Daikon.Core;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class MiniFriendActivity : UIElement
{
    public dfControl ActiveIconControl;
    public dfLabel FriendNameLabel;
    public dfControl InGameIconControl;
    public dfControl ingameIcon;
    public dfControl onlineIcon;
    public dfControl inpartyIcon;

    private XmppContact _user;
    private XmppStatus _currentStatus;
    private dfControl _mainPanel;
    private UIMiniFriendsMenu _parentMenu;

    private bool _isAddedToParty;

    public string Username
    {
        get { return _user.Name; }
    }

    public XmppContact User
    {
        get { return _user; }
    }

    public dfControl MainPanel
    {
        get { return _mainPanel; }
    }

    public void Awake()
    {
        _mainPanel = GetComponent<dfControl>();
        PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived += OnStatusRecieve;
        _mainPanel.Click += OnItemClick;
        
    }

    protected override void Start()
    {
        base.Start();
    }

    private void OnItemClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        // Only online friends can be toggled; clicks on playing or offline friends just log.
        if (this._currentStatus != XmppStatus.Online)
        {
            Debug.Log("Player is not online you can't invite him!");
            return;
        }
        // When the parent menu refuses the add, the else branch removes the friend, hides the
        // marker and clears _isAddedToParty.
        _isAddedToParty = !_isAddedToParty;
        if (_isAddedToParty && _parentMenu.AddFriendToParty(_user, XmppStatus.Online))
        {
            this.ActiveIconControl.Show();
        }
        else
        {
            _isAddedToParty = false;
            this._parentMenu.RemoveFriendFromParty(_user);
            this.ActiveIconControl.Hide();
        }
    }

    private void OnStatusRecieve(XmppContact contact)
    {
        // Matches the contact with ==, not by ID, and ignores repeats of the current status.
        if (this._user == contact && contact.Status != _currentStatus)
        {
            if (contact.Status == XmppStatus.Offline)
            {
                RemoveThisComponent();
            }
            else
            {
                SetupActivity(contact.Status);
            }
        }
    }

    private void RemoveThisComponent()
    {
        if (this.Control.Parent != null)
        {
            // _currentStatus is not updated on removal, so a later offline event comes back here
            // and finds no parent.
            this.Control.Parent.RemoveControl(this.Control, false);
        }
    }

    private void SetupActivity(XmppStatus status, bool isQueued = false)
    {
        _currentStatus = status;
        switch (status)
        {
            case XmppStatus.Online:
                onlineIcon.Show();
                inpartyIcon.Hide();
                ingameIcon.Hide();
                // The active marker shows only for a queued friend.
                if (isQueued == false)
                {
                    ActiveIconControl.Hide();
                }
                else
                {
                    ActiveIconControl.Show();
                }
                InGameIconControl.Hide();
                break;

            case XmppStatus.Playing:
                onlineIcon.Hide();
                inpartyIcon.Hide();
                ingameIcon.Show();
                InGameIconControl.Show();
                // A friend who starts playing leaves the party and moves to the bottom of the
                // list; this needs _parentMenu, which Setup assigns before calling here.
                _isAddedToParty = false;
                this._parentMenu.RemoveFriendFromParty(_user);
                this._parentMenu.PutItemOnBottom(_mainPanel);
                break;

            case XmppStatus.Offline:
                // Offline leaves ActiveIconControl and InGameIconControl as they were.
                onlineIcon.Hide();
                inpartyIcon.Hide();
                ingameIcon.Hide();
                break;
        }
    }

    public void Setup(XmppContact contact, UIMiniFriendsMenu parentMenu, bool isQueued = false)
    {
        ActiveIconControl.Hide();
        FriendNameLabel.Text = contact.Name;
        _user = contact;
        _parentMenu = parentMenu;
        SetupActivity(contact.Status, isQueued);
        // Runs after SetupActivity so a queued friend shows the in-party icon instead of the
        // online one.
        DisplayQueue(isQueued);
        _mainPanel.Hide();
        _mainPanel.Show();
    }

    private void DisplayQueue(bool isQueued)
    {
        if (isQueued)
        {
            onlineIcon.Hide();
            inpartyIcon.Show();
            ingameIcon.Hide();
        }

    }

    public void Unselect()
    {
        _isAddedToParty = false;
        // Clears the queued look and reapplies the current status, which hides the active marker
        // for an online friend.
        this.DisplayQueue(false);
        this.SetupActivity(this._currentStatus, false);
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived -= OnStatusRecieve;
        }
    }

}
