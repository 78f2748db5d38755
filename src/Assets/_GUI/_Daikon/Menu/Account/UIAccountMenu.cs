using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._GUI._Daikon.Menu.Account
{
    /// <summary>A player's profile page: the name, account level and avatar of the profile it is opened with.</summary>
    public class UIAccountMenu : UIMenu
    {
        public dfLabel NameLabel;
        public dfLabel LevelLabel;
        public dfTextureSprite Avatar;

        public void NavigateToAccountMenu(UserProfileDTO profile, string username)
        {
            NameLabel.Text = username;
            LevelLabel.Text = profile.AccountLevel.ToString();
            Avatar.Texture = Singleton<AvatarManager>.instance.GetAvatarByName(profile.Avatar).Texture;
            UIMenuManager.GoToMenu(UIMenuType.Account);
        }
    }
}
