using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using Assets._GUI._Daikon.Menu.DailyReward;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The rank menu (a child of the main menu, reached by its Rank button), the daily reward
    /// window (it moves onto the main menu's DailyRewardParent) and the watch-an-ad dialog (opened
    /// by the main menu's Free reagents button).
    /// </summary>
    public partial class BootScene
    {
        public UIRankMenu RankMenu;
        public dfButton RankButton;
        public dfButton FreeReagentsButton;
        public DailyRewardMenu DailyReward;
        public dfButton DailyClaimButton;
        public UIWatchAdDialog WatchAdDialog;

        private void BuildRank()
        {
            UIMenuItem mainItem = MenuLayout.GetUIMenuItem(UIMenuType.MainMenu);
            GameObject main = mainItem != null ? mainItem.Menu.gameObject : MenuLayout.gameObject;
            if (Root.GetComponentInChildren<AvatarManager>(true) == null)
            {
                Child(Root, "AvatarManager").AddComponent<AvatarManager>();
            }

            RankMenu = Menu<UIRankMenu>(this, UIMenuType.Rank, GameStateType.MainMenu);
            RankMenu.ParentMenu = mainItem != null ? mainItem.Menu : null;
            GameObject rank = RankMenu.gameObject;
            GameObject row = Child(rank, "TopRankListItem");
            row.AddComponent<dfPanel>().Hide();
            RankMenu.TopRankListItemPrefab = row.AddComponent<TopRankListItem>();
            RankMenu.TopRankListItemPrefab.Icon = NewControl<dfTextureSprite>(row, "Icon");
            RankMenu.TopRankListItemPrefab.Name = NewControl<dfLabel>(row, "Name");
            RankMenu.TopRankListItemPrefab.RankNumber = NewControl<dfLabel>(row, "RankNumber");
            RankMenu.TopRankListItemPrefab.TotalWinsLabel = NewControl<dfLabel>(row, "TotalWins");
            RankMenu.TopRankListItemPrefab.LocalPlayerBackground = NewControl<dfSprite>(row, "LocalPlayer");
            RankMenu.Preloader = Child(rank, "Preloader");
            RankMenu.MessageLabel = NewControl<dfLabel>(rank, "Message");
            RankMenu.MessageLabel.Hide();
            RankMenu.TopRankScrollPanel = NewControl<dfScrollPanel>(rank, "TopRanks");
            RankMenu.DescriptionLabel = NewControl<dfLabel>(rank, "Description");
            RankMenu.NavigationHeaderAvatarSprite = NewControl<dfTextureSprite>(rank, "RankAvatar");
            RankMenu.First = NewControl<dfButton>(rank, "First");
            RankMenu.Previous = NewControl<dfButton>(rank, "Previous");
            RankMenu.Next = NewControl<dfButton>(rank, "Next");
            RankMenu.Last = NewControl<dfButton>(rank, "Last");
            RankMenu.Exit = NewControl<dfButton>(rank, "Exit");
            RankMenu.First.Hide();
            RankMenu.Previous.Hide();
            dfTabstrip tabs = RankMenu.FriendsDisplayPanel = NewControl<dfTabstrip>(rank, "Tabs");
            RankMenu.DefaultTopRanksButton = NewControl<dfButton>(tabs.gameObject, "TopRanksTab");
            RankMenu.DefaultTopRanksButton.Click += (control, args) => tabs.SelectedIndex = 0;
            RankMenu.DefaultTopRanksButton.Click += RankMenu.OnDefaultTopRank;
            RankMenu.PositionWithFriendsButton = NewControl<dfButton>(tabs.gameObject, "FriendsTab");
            RankMenu.PositionWithFriendsButton.Click += (control, args) => tabs.SelectedIndex = 1;
            RankMenu.PositionWithFriendsButton.Click += RankMenu.OnCompareWithFriends;

            Child(main, "DailyRewardParent").AddComponent<DailyRewardParent>().gameObject.AddComponent<dfPanel>();
            GameObject daily = Child(Root, "DailyReward");
            daily.AddComponent<dfPanel>();
            DailyReward = daily.AddComponent<DailyRewardMenu>();
            DailyReward.Tween = daily.AddComponent<dfTweenFloat>();
            GameObject day = Child(daily, "DailyRewardItem");
            day.AddComponent<dfPanel>();
            DailyRewardItem item = day.AddComponent<DailyRewardItem>();
            item.ReagentsValue = NewControl<dfLabel>(day, "Reagents");
            item.GameBonusPanel = NewControl<dfPanel>(day, "GameBonusPanel");
            item.GameBonus = NewControl<dfLabel>(item.GameBonusPanel.gameObject, "GameBonus");
            item.DayLabel = NewControl<dfLabel>(day, "Day");
            item.Highlight = Child(day, "Highlight");
            item.RewardAssets = new System.Collections.Generic.List<RewardItem>();
            DailyReward.DailyRewardItem = day;
            DailyReward.ScrollPanel = NewControl<dfScrollPanel>(daily, "Days");
            dfPanel bar = NewControl<dfPanel>(daily, "ProgressBar");
            bar.MaximumSize = new Vector2(700f, 24f);
            DailyReward.ProgressBar = bar.gameObject.AddComponent<ProgressBarPanel>();
            // The header's reagents label, which the window counts up on a claim.
            DailyReward.ReagentsLabel = Header.resourceMain;
            DailyClaimButton = NewControl<dfButton>(daily, "Claim");
            DailyClaimButton.Click += DailyReward.OnClaim;

            GameObject ad = Child(Root, "WatchAdDialog");
            ad.AddComponent<dfPanel>().Hide();
            WatchAdDialog = ad.AddComponent<UIWatchAdDialog>();
            WatchAdDialog.AdButton = NewControl<dfButton>(ad, "WatchAd");
            WatchAdDialog.AdButton.Click += (control, args) => WatchAdDialog.WatchAd();
            WatchAdDialog.RewardControl = NewControl<dfLabel>(ad, "Reward");
            WatchAdDialog.FailedControl = NewControl<dfLabel>(ad, "Failed");
            WatchAdDialog.RewardControl.Hide();
            WatchAdDialog.FailedControl.Hide();
            WatchAdDialog.BeforeWatchButtons = NewControl<dfPanel>(ad, "BeforeWatch");
            NewControl<dfButton>(WatchAdDialog.BeforeWatchButtons.gameObject, "NoThanks").Click += (control, args) => WatchAdDialog.Hide();
            WatchAdDialog.AfterWatchButtons = NewControl<dfPanel>(ad, "AfterWatch");
            NewControl<dfButton>(WatchAdDialog.AfterWatchButtons.gameObject, "Close").Click += (control, args) => WatchAdDialog.Hide();

            if (mainItem != null)
            {
                RankButton = NewControl<dfButton>(main, "RankButton");
                RankButton.Click += (control, args) => UIMenuManager.GoToMenu(UIMenuType.Rank);
                FreeReagentsButton = NewControl<dfButton>(main, "FreeReagentsButton");
                FreeReagentsButton.Click += (control, args) => WatchAdDialog.ShowPopup();
            }
        }

        private static T NewControl<T>(GameObject parent, string name) where T : dfControl
        {
            return Child(parent, name).AddComponent<T>();
        }
    }
}
