/*
 * Row for an incoming friend invitation. Setup stores the contact and shows its name, and the
 * accept and decline buttons pass that contact to XmppClient. OnUserProfileSetup later fills in
 * level and avatar and hides the preloader. Username, UserID and both buttons read the stored
 * contact, so Setup must run before them.
 */
using Assets._GUI._Daikon.Menu.Friends;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class BecomeFriendInvitationListItem : MonoBehaviour
{
    public dfButton AcceptButton;
    public dfButton DeclineButton;
    public dfLabel UsernameLabel;
    public dfLabel Level;
    public dfTextureSprite IconTextureSprite;
    public dfControl Preloader;

    public string Username { get { return _contact.Name; } }

    public int UserID { get { return _contact.ID; } }

    private dfControl _mainControl;
    private XmppContact _contact;

    public dfControl MainControl
    {
        get { return _mainControl; }
    }

    public void Awake()
    {
        // Handlers are attached once here; the clicks act on whatever contact the last Setup
        // stored.
        this.AcceptButton.Click += this.OnAcceptButtonClick;
        this.DeclineButton.Click += this.OnDeclineButtonClick;
        this._mainControl = this.GetComponent<dfControl>();
    }

    public void Setup(XmppContact contact)
    {
        this._contact = contact;
        this.UsernameLabel.Text = this._contact.Name;
    }

    private void OnDeclineButtonClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        PersistentSingleton<XmppClient>.instance.RejectInvitation(this._contact);
    }

    private void OnAcceptButtonClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        PersistentSingleton<XmppClient>.instance.AcceptInvitation(this._contact);
    }

    public void SetAccountLevel(int accountLevel)
    {
        this.Level.Text = accountLevel.ToString();
    }

    public void SetIcon(Texture2D texture)
    {
        this.IconTextureSprite.Texture = texture;
    }

    public void OnUserProfileSetup(UserProfileDTO userProfile)
    {
        this.SetAccountLevel(userProfile.AccountLevel);
        // Runs once the profile arrives; until then the preloader stays visible.
        this.SetIcon(Singleton<AvatarManager>.instance.GetAvatarByName(userProfile.Avatar).Texture);
        this.Preloader.Hide();
    }
}
