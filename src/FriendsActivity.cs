/*
 * Row in the friends list for one contact. Setup shows name and presence, and XmppClient status
 * events keep the presence icons current. A later OnUserProfileSetup fills in level and avatar and
 * stores the profile the profile button needs. The remove button asks for confirmation in a yes/no
 * dialog before XmppClient deletes the friend.
 */
using _GUI._Daikon;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Popup = _GUI._Daikon.Popup;
using Assets._GUI._Daikon.Menu.Friends;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class FriendsActivity : MonoBehaviour
{
    private XmppContact _user;
    private XmppStatus _userStatus;
    private dfScrollPanel _parentScrollPanel;
    public dfTextureSprite AvatarIcon;
    public dfLabel NameLabel;
    public dfControl ActiveStatusControl;
    public dfLabel StatusLabel;
    public dfButton RemoveFriendButton;
    public dfControl OnlineIcon;
    public dfControl InGameIcon;
    public dfLabel Level;
    public dfButton ProfileButton;
    public dfControl Preloader;
    private dfControl _mainControl;

    public XmppStatus UserStatus { get { return _userStatus; }}
    public string Username
    {
        // Before Setup, these return an empty name and ID 0.
        get { return _user == null ? string.Empty : _user.Name; }
    }

    public int UserId
    {
        get { return _user == null ? 0 : _user.ID; }
    }

    public dfControl MainControl
    {
        get { return _mainControl; }
    }

    public UserProfileDTO UserProfile { get; set; }

    public void Awake()
    {
        this._mainControl = this.GetComponent<dfControl>();
        this.RemoveFriendButton.Click += this.OnRemoveFriendClicked;
        // Subscribed in Awake and removed in OnDestroy when the client still exists.
        PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived += OnStatusRecieve;
        this.ProfileButton.Click += this.OnProfileButtonClick;
    }

    private void OnProfileButtonClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        var accountMenu = UIMenuManager.GetMenu(UIMenuType.Account) as Assets._GUI._Daikon.Menu.Account.UIAccountMenu;
        // Does nothing until OnUserProfileSetup has stored a profile, or when no account menu is
        // registered.
        if (accountMenu != null && this.UserProfile != null)
        {
            accountMenu.NavigateToAccountMenu(this.UserProfile, this.Username);
        }
    }

    private void OnRemoveFriendClicked(dfControl control, dfMouseEventArgs mouseevent)
    {
        // Needs Setup to have stored the parent scroll panel. The first dialog callback deletes
        // the friend and the second only closes.
        if (_parentScrollPanel == null || _mainControl == null) return;

        Popup.UIDialog.instance.Show(
                Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.POPUP_DO_YOU_WANT_TO_REMOVE_FRIEND) +
                " " + this._user.Name + "?", Popup.UIDialog.DialogType.YES_NO,
                new Popup.UIDialog.OnButtonClick[]
                {
                    new Popup.UIDialog.OnButtonClick(() =>
                    {
                        PersistentSingleton<XmppClient>.instance.DeleteFriend(this._user);
                    }),
                    new Popup.UIDialog.OnButtonClick(()=> { })
                },
            true
            );
    }

    private void OnStatusRecieve(XmppContact contact)
    {
        // Matches by ID and redraws only when the status differs from the last one applied.
        if (this._user.ID == contact.ID && contact.Status != _userStatus)
        {
            SetUserStatus(contact.Status);
        }
    }

    public void Setup(XmppContact user, Texture2D icon, dfScrollPanel parentScrollPanel)
    {
        // A null icon keeps whatever texture the sprite already has.
        if (icon != null)
        {
            this.AvatarIcon.Texture = icon;
        }
        _parentScrollPanel = parentScrollPanel;
        SetUserStatus(user.Status);

        NameLabel.Text = user.Name;
        _user = user;
        // Level reads "?" until OnUserProfileSetup writes the account level.
        Level.Text = "?";
        _mainControl.Hide();
        _mainControl.Show();
    }

    public void SetUserStatus(XmppStatus userStatus)
    {
        // Stored first so OnStatusRecieve can skip repeats; a value outside the three cases
        // changes only this field before the label is invalidated.
        _userStatus = userStatus;
        switch (userStatus)
        {
            case XmppStatus.Offline:
                OnlineIcon.Hide();
                InGameIcon.Hide();
                StatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.OFFLINE.ToString();
                StatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.OFFLINE);
                break;
            case XmppStatus.Playing:
                InGameIcon.Show();
                OnlineIcon.Hide();
                StatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.INGAME.ToString();
                StatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INGAME);
                break;
            case XmppStatus.Online:
                InGameIcon.Hide();
                OnlineIcon.Show();
                StatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.ONLINE.ToString();
                StatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.ONLINE);
                break;
        }
        StatusLabel.Invalidate();
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived -= OnStatusRecieve;
        }
    }

    public void SetIcon(Texture2D texture)
    {
        AvatarIcon.Texture = texture;
    }

    public void OnUserProfileSetup(UserProfileDTO userProfile)
    {
        this.Level.Text = userProfile.AccountLevel.ToString();
        SetIcon(Singleton<AvatarManager>.instance.GetAvatarByName(userProfile.Avatar).Texture);
        this.UserProfile = userProfile;
        this.Preloader.Hide();
    }

    public void RefreshStatus()
    {
        // Re-reads the contact object's current Status, picking up changes made without a status
        // event.
        SetUserStatus(_user.Status);
    }

}
