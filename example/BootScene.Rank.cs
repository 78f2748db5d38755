/*
 * Adds the rank menu, the daily reward window and the watch-an-ad dialog to the boot scene,
 * whether or not MenuLayout has a main menu item. Without that item it attaches to MenuLayout's
 * own object, leaves the rank menu without a parent, and adds neither the Rank nor the Free
 * reagents button. The daily reward window points at Header.resourceMain, so Header must be set
 * beforehand. An AvatarManager is added only when Root has none.
 */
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
            // This can be null when the layout has no main menu item; every later use of mainItem
            // checks for that.
            UIMenuItem mainItem = MenuLayout.GetUIMenuItem(UIMenuType.MainMenu);
            GameObject main = mainItem != null ? mainItem.Menu.gameObject : MenuLayout.gameObject;
            // The search includes inactive objects, so a manager added earlier, for example by
            // BuildMainMenu, is not duplicated.
            if (Root.GetComponentInChildren<AvatarManager>(true) == null)
            {
                Child(Root, "AvatarManager").AddComponent<AvatarManager>();
            }

            RankMenu = Menu<UIRankMenu>(this, UIMenuType.Rank, GameStateType.MainMenu);
            RankMenu.ParentMenu = mainItem != null ? mainItem.Menu : null;
            GameObject rank = RankMenu.gameObject;
            // The top-rank row prefab is a hidden dfPanel under the rank menu, hidden rather than
            // deactivated.
            GameObject row = Child(rank, "TopRankListItem");
            row.AddComponent<dfPanel>().Hide();
            RankMenu.TopRankListItemPrefab = row.AddComponent<TopRankListItem>();
            RankMenu.TopRankListItemPrefab.Icon = Control<dfTextureSprite>(row.transform, "Icon");
            RankMenu.TopRankListItemPrefab.Name = Control<dfLabel>(row.transform, "Name");
            RankMenu.TopRankListItemPrefab.RankNumber = Control<dfLabel>(row.transform, "RankNumber");
            RankMenu.TopRankListItemPrefab.TotalWinsLabel = Control<dfLabel>(row.transform, "TotalWins");
            RankMenu.TopRankListItemPrefab.LocalPlayerBackground = Control<dfSprite>(row.transform, "LocalPlayer");
            // The preloader is a plain child object with no control.
            RankMenu.Preloader = Child(rank, "Preloader");
            RankMenu.MessageLabel = Control<dfLabel>(rank.transform, "Message");
            RankMenu.MessageLabel.Hide();
            RankMenu.TopRankScrollPanel = Control<dfScrollPanel>(rank.transform, "TopRanks");
            RankMenu.DescriptionLabel = Control<dfLabel>(rank.transform, "Description");
            RankMenu.NavigationHeaderAvatarSprite = Control<dfTextureSprite>(rank.transform, "RankAvatar");
            RankMenu.First = Control<dfButton>(rank.transform, "First");
            RankMenu.Previous = Control<dfButton>(rank.transform, "Previous");
            RankMenu.Next = Control<dfButton>(rank.transform, "Next");
            RankMenu.Last = Control<dfButton>(rank.transform, "Last");
            RankMenu.Exit = Control<dfButton>(rank.transform, "Exit");
            // First and Previous start hidden, while Next and Last stay visible.
            RankMenu.First.Hide();
            RankMenu.Previous.Hide();
            dfTabstrip tabs = RankMenu.FriendsDisplayPanel = Control<dfTabstrip>(rank.transform, "Tabs");
            RankMenu.DefaultTopRanksButton = Control<dfButton>(tabs.gameObject.transform, "TopRanksTab");
            // Delegates run in the order they were added, so each tab first selects its index (0
            // for top ranks, 1 for friends) and then calls the menu's handler.
            RankMenu.DefaultTopRanksButton.Click += (control, args) => tabs.SelectedIndex = 0;
            RankMenu.DefaultTopRanksButton.Click += RankMenu.OnDefaultTopRank;
            RankMenu.PositionWithFriendsButton = Control<dfButton>(tabs.gameObject.transform, "FriendsTab");
            RankMenu.PositionWithFriendsButton.Click += (control, args) => tabs.SelectedIndex = 1;
            RankMenu.PositionWithFriendsButton.Click += RankMenu.OnCompareWithFriends;

            // The DailyRewardParent goes under the main menu object, while the reward window
            // itself is built under Root.
            Child(main, "DailyRewardParent").AddComponent<DailyRewardParent>().gameObject.AddComponent<dfPanel>();
            GameObject daily = Child(Root, "DailyReward");
            daily.AddComponent<dfPanel>();
            DailyReward = daily.AddComponent<DailyRewardMenu>();
            DailyReward.Tween = daily.AddComponent<dfTweenFloat>();
            // The day template is kept as a GameObject and is not deactivated; its game bonus
            // label is nested inside the bonus panel.
            GameObject day = Child(daily, "DailyRewardItem");
            day.AddComponent<dfPanel>();
            DailyRewardItem item = day.AddComponent<DailyRewardItem>();
            item.ReagentsValue = Control<dfLabel>(day.transform, "Reagents");
            item.GameBonusPanel = Control<dfPanel>(day.transform, "GameBonusPanel");
            item.GameBonus = Control<dfLabel>(item.GameBonusPanel.gameObject.transform, "GameBonus");
            item.DayLabel = Control<dfLabel>(day.transform, "Day");
            item.Highlight = Child(day, "Highlight");
            // Starts with no reward assets.
            item.RewardAssets = new System.Collections.Generic.List<RewardItem>();
            DailyReward.DailyRewardItem = day;
            DailyReward.ScrollPanel = Control<dfScrollPanel>(daily.transform, "Days");
            // The progress bar panel is capped at 700 × 24, and the ProgressBarPanel component
            // sits on that same object.
            dfPanel bar = Control<dfPanel>(daily.transform, "ProgressBar");
            bar.MaximumSize = new Vector2(700f, 24f);
            DailyReward.ProgressBar = bar.gameObject.AddComponent<ProgressBarPanel>();
            // The header's reagents label, which the window counts up on a claim.
            DailyReward.ReagentsLabel = Header.resourceMain;
            DailyClaimButton = Control<dfButton>(daily.transform, "Claim");
            // Claiming goes straight to the window's OnClaim.
            DailyClaimButton.Click += DailyReward.OnClaim;

            GameObject ad = Child(Root, "WatchAdDialog");
            // The dialog starts hidden, and its reward and failure labels are hidden too until an
            // ad has been watched.
            ad.AddComponent<dfPanel>().Hide();
            WatchAdDialog = ad.AddComponent<UIWatchAdDialog>();
            WatchAdDialog.AdButton = Control<dfButton>(ad.transform, "WatchAd");
            WatchAdDialog.AdButton.Click += (control, args) => WatchAdDialog.WatchAd();
            WatchAdDialog.RewardControl = Control<dfLabel>(ad.transform, "Reward");
            WatchAdDialog.FailedControl = Control<dfLabel>(ad.transform, "Failed");
            WatchAdDialog.RewardControl.Hide();
            WatchAdDialog.FailedControl.Hide();
            WatchAdDialog.BeforeWatchButtons = Control<dfPanel>(ad.transform, "BeforeWatch");
            // No Thanks and Close both just hide the dialog and are not kept in fields.
            Control<dfButton>(WatchAdDialog.BeforeWatchButtons.gameObject.transform, "NoThanks").Click += (control, args) => WatchAdDialog.Hide();
            WatchAdDialog.AfterWatchButtons = Control<dfPanel>(ad.transform, "AfterWatch");
            Control<dfButton>(WatchAdDialog.AfterWatchButtons.gameObject.transform, "Close").Click += (control, args) => WatchAdDialog.Hide();

            // These buttons need the main menu object from the layout, so they exist only when the
            // main menu item was found.
            if (mainItem != null)
            {
                RankButton = Control<dfButton>(main.transform, "RankButton");
                RankButton.Click += (control, args) => UIMenuManager.GoToMenu(UIMenuType.Rank);
                FreeReagentsButton = Control<dfButton>(main.transform, "FreeReagentsButton");
                FreeReagentsButton.Click += (control, args) => WatchAdDialog.ShowPopup();
            }
        }
    }
}
