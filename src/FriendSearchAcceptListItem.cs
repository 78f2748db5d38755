/*
 * Row for one player in friend search results, drawn in one of three layouts: a friend with live
 * presence, a pending invitation, or a non-friend with an enabled invite button. Two fields decide
 * the layout, _userIsInvited and _friendContact. Setup reads both from XmppClient and
 * SetupLayout(PrefabLayout) sets them directly; an invite click or an XmppClient contact-added
 * event also changes them. The private SetupLayout turns that state into visible controls, mostly
 * through ShowInvitePanel, which defers it to the end of the frame.
 */
using System.Collections;
using Assets._GUI._Daikon.Menu.Friends;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class FriendSearchAcceptListItem : MonoBehaviour
{
    /// <summary>
    /// Empty until Setup. Events and Invite match against this value, not against the PlayerName
    /// label.
    /// </summary>
    public string Username {get{return _username;}}

    public dfTextureSprite AvatarIcon;
    [Obsolete("Only for label puprose. Use Username for proper string.")]
    public dfLabel PlayerName;
    public dfLabel PlayerStatusLabel;
    public dfControl OnlineStatusControl;
    public dfControl InGameStatusControl;
    public dfControl OfflineStatusControl;
    public dfButton InviteButton;
    public dfControl AddFriendIcon;
    public dfControl PendingInvitationIcon;
    public dfControl IsYourFriendIcon;
    public dfLabel Level;
    public dfControl OnlineStatusPanel;
    public dfLabel TextNotification;

    private dfScrollPanel _parentPanel;
    private bool _userIsInvited;
    private dfControl _mainControl;
    private XmppContact _friendContact;
    private UserProfileDTO _userProfileDTO;

    private string _username = string.Empty;

    public dfControl MainControl
    {
        get { return _mainControl; }
    }

    public enum PrefabLayout
    {
        IsFriend,
        Invited,
        NotFriend
    }

    public enum SubPanelType
    {
        AcceptReject,
        Invite
    }

    public void Awake()
    {
        _mainControl = GetComponent<dfControl>();
        InviteButton.Click += OnInviteButtonClick;
        // Everything starts hidden, with the invite button disabled, until a layout is applied.
        HideStatusIcons();
        HideButtonIcons();
        HideOnlineStatusPanel();
        HideTextNotification();
    }

    private void ShowAddToFriendsListText()
    {
        TextNotification.Show();
        TextNotification.LocalizationKey = Assets._Manager.LocalizationKey.ADD_TO_FRIENDS_LIST.ToString();
        TextNotification.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.ADD_TO_FRIENDS_LIST);
    }

    private void ShowPendingInviteText()
    {
        TextNotification.Show();
        TextNotification.LocalizationKey = Assets._Manager.LocalizationKey.INVITE_PENDING.ToString();
        TextNotification.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVITE_PENDING);
    }

    private void HideTextNotification()
    {
        TextNotification.Hide();
    }

    private void ShowOnlineStatusPanel()
    {
        OnlineStatusPanel.Show();
    }

    private void HideOnlineStatusPanel()
    {
        OnlineStatusPanel.Hide();
    }

    private void OnLastActivityChange(XmppContact contact)
    {
        // Only friends show presence, so updates for a non-friend row are ignored even when the
        // name matches.
        if (contact.Name == Username && _friendContact != null)
        {
            SetupStatus(contact.Status);
        }
    }

    private void OnContactAdded(XmppContact contact)
    {
        // A newly added contact with this name makes the row a friend; the layout check puts a
        // non-null _friendContact ahead of the invited flag.
        if (contact.Name == Username)
        {
            _friendContact = contact;
            ShowInvitePanel();
        }
    }

    
    public void Start()
    {
        // Subscribing in Start means events raised before this row's Start are not seen; OnDestroy
        // removes both handlers when the client still exists.
        PersistentSingleton<XmppClient>.instance.OnAddContact += OnContactAdded;
        PersistentSingleton<XmppClient>.instance.OnLastActivityChange += OnLastActivityChange;
    }

    public void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnAddContact -= OnContactAdded;
            PersistentSingleton<XmppClient>.instance.OnLastActivityChange -= OnLastActivityChange;
        }
        
    }

    public void OnInviteButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Repeat clicks after an invite do nothing; the relayout shows the pending state when no
        // friend contact is set.
        if (_userIsInvited == true) return;
        PersistentSingleton<XmppClient>.instance.Invite(_username);
        _userIsInvited = true;
        ShowInvitePanel();
    }

    public void Setup(UserProfileDTO userProfileDto, dfScrollPanel parentPanel)
    {
        AvatarIcon.Texture = Singleton<AvatarManager>.instance.GetAvatarByName(userProfileDto.Avatar).Texture;
        PlayerName.Text = userProfileDto.Username;
        _username = userProfileDto.Username;

        _parentPanel = parentPanel;

        // Invitation and friendship state come from XmppClient's lists, so a row built for an
        // existing friend opens in the friend layout.
        _userIsInvited = PersistentSingleton<XmppClient>.instance.IsUserInvitedToFriends(_username);
        _friendContact = PersistentSingleton<XmppClient>.instance.GetFriendFromList(_username);
        Level.Text = userProfileDto.AccountLevel.ToString();
        _userProfileDTO = userProfileDto;
        ShowInvitePanel();
    }

    private void SetupLayout() 
    {
        HideButtonIcons();
        // Order matters: a pending invitation counts only while no friend contact exists, and a
        // friend contact wins over the invited flag. HideButtonIcons disables the invite button,
        // so only the last branch re-enables it.
        if(_userIsInvited && _friendContact == null)
        {
            OnlineStatusControl.Hide();
            PendingInvitationIcon.Show();
            ShowPendingInviteText();
        }
        else if(_friendContact != null)
        { //friend
            OnlineStatusControl.Show();
            IsYourFriendIcon.Show();
            SetupStatus(_friendContact.Status);
        }
        else
        { //prefab for search
            ShowAddToFriendsListText();
            InviteButton.Enable();
            AddFriendIcon.Show();
        }
    }

    public void SetupLayout(PrefabLayout layoutType, XmppContact friendContact = null)
    {
        // IsFriend with a null friendContact leaves neither flag set, so the row falls through to
        // the non-friend layout.
        switch (layoutType)
        {
            case PrefabLayout.Invited:
                _userIsInvited = true;
                _friendContact = null;
                break;
            case PrefabLayout.IsFriend:
                _userIsInvited = false;
                _friendContact = friendContact;
                break;
            case PrefabLayout.NotFriend:
                _userIsInvited = false;
                _friendContact = null;
                break;
        }
        // Unlike ShowInvitePanel, this applies immediately, after hiding the status panel that the
        // friend layout may have shown.
        HideStatus();
        SetupLayout();
    }

    private void SetupStatus(XmppStatus contactStatus)
    {
        // Hides every status icon and the label first, so each case shows exactly one icon; a
        // status outside the three cases leaves only the empty panel and hides the notification
        // text.
        HideStatusIcons();

        OnlineStatusPanel.Show();
        HideTextNotification();

        switch (contactStatus)
        {
            case XmppStatus.Online:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.ONLINE.ToString();
                PlayerStatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.ONLINE);
                OnlineStatusControl.Show();
                break;
            case XmppStatus.Playing:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.INGAME.ToString();
                PlayerStatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INGAME);
                InGameStatusControl.Show();
                break;
            case XmppStatus.Offline:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.LocalizationKey = Assets._Manager.LocalizationKey.OFFLINE.ToString();
            
                PlayerStatusLabel.Text = Assets._Manager.LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.OFFLINE);
                OfflineStatusControl.Show();
                break;
        }
    }

    private void HideStatus()
    {
        OnlineStatusPanel.Hide();
    }

    private void HideStatusIcons()
    {
        PlayerStatusLabel.Hide();
        OnlineStatusControl.Hide();
        InGameStatusControl.Hide();
        OfflineStatusControl.Hide();
    }

    private void HideButtonIcons()
    {
        AddFriendIcon.Hide();
        PendingInvitationIcon.Hide();
        IsYourFriendIcon.Hide();
        InviteButton.Disable();
    }

    public void ShowInvitePanel()
    {
        // The layout waits for WaitForEndOfFrame, so the row must be active for the coroutine to
        // start, and state changed later in the same frame is what gets drawn.
        StartCoroutine(DelayedShowInvitePanel());
    }

    IEnumerator DelayedShowInvitePanel()
    {
        yield return new WaitForEndOfFrame();
        SetupLayout();
    }
}
