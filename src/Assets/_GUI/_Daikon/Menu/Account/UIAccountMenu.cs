using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Account
{
    /// <summary>
    /// A player's profile page: the name, account level and avatar of the profile it is opened with,
    /// and a stats row for each total the profile holds.
    /// </summary>
    public class UIAccountMenu : UIMenu
    {
        public dfLabel NameLabel;
        public dfLabel LevelLabel;
        public dfTextureSprite Avatar;
        public dfControl StatsList;

        /// <summary>The row (a UIAccountStatsItem) each stats row is made from.</summary>
        public GameObject StatsItemPrefab;

        public void NavigateToAccountMenu(UserProfileDTO profile, string username)
        {
            NameLabel.Text = username;
            LevelLabel.Text = profile.AccountLevel.ToString();
            Avatar.Texture = Singleton<AvatarManager>.instance.GetAvatarByName(profile.Avatar).Texture;
            StatsList.Clear();
            AddStats(LocalizationKey.ACCOUNT_STATS_TOTAL_MATCHES, profile.MatchCount);
            AddStats(LocalizationKey.ACCOUNT_STATS_TOTAL_WINS, profile.TotalWins);
            AddStats(LocalizationKey.ACCOUNT_STATS_TOTAL_EXPERIENCE, profile.AccountExperience);
            UIMenuManager.GoToMenu(UIMenuType.Account);
        }

        private void AddStats(LocalizationKey name, int value)
        {
            UIAccountStatsItem row = StatsList.AddPrefab(StatsItemPrefab).GetComponent<UIAccountStatsItem>();
            row.SetName(name);
            row.SetValue(value);
        }
    }
}
