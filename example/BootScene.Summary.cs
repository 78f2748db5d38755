/*
 * Builds the summary screen under the menu layout and wires up its controls: the timer label, the
 * background, an exit button inside a panel that starts hidden, and the two team panels. TeamPanel
 * makes each team panel and fills the summary's score, icon and row fields through out parameters.
 * BuildSummary then adds a reward dialog whose panel starts hidden, and sets the labels, avatars
 * and progress bars on its UIRewardDialog. Because it goes through Menu and Root, the scene's Root
 * and MenuLayout must already be set, which Build does before calling it.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Item;
using Assets._GUI._Daikon.Menu.Summary;
using Assets._GUI._Daikon.Popup;
using Assets._Network;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The end-of-match summary screen of the menu layout: the teams' panels (score, winner and
    /// loser icons, three player rows each), the clock, the exit button (its panel shows later) and
    /// the reward dialog; and the texture manager with the heroes' icons.
    /// </summary>
    public partial class BootScene
    {
        public UISummary Summary;

        private void BuildSummary()
        {
            // The texture manager hangs directly off Root, next to the managers, rather than under
            // the summary screen.
            Child(Root, "TextureManager").AddComponent<TextureManager>();

            // Menu hides the screen's panel and registers it in the layout's menu items; MainMenu
            // is the game state stored on this screen.
            UISummary summary = Summary = Menu<UISummary>(this, UIMenuType.Summary, GameStateType.MainMenu);
            GameObject go = summary.gameObject;
            summary.timerLabel = Child(go, "Timer").AddComponent<dfLabel>();
            summary.resultsBG = Child(go, "Background").AddComponent<dfSprite>();
            // The exit button sits inside an ExitPanel, so hiding the button's Parent below hides
            // that whole panel, not just the button.
            summary.exitButton = Child(Child(go, "ExitPanel").AddComponent<dfPanel>().gameObject, "Exit").AddComponent<dfButton>();
            summary.exitButton.Parent.Hide();
            summary.exitButton.Click += summary.OnExitButton;
            // The West panel sits at y 100 and the East panel at y 300, relative to the summary,
            // so the two stack 200 units apart.
            summary.westTeamPanel = TeamPanel(go, "West", 100f, out summary.westTeamScoreLabel, out summary.westTeamWinnerIcon, out summary.westTeamLoserIcon, out summary.westTeam);
            summary.eastTeamPanel = TeamPanel(go, "East", 300f, out summary.eastTeamScoreLabel, out summary.eastTeamWinnerIcon, out summary.eastTeamLoserIcon, out summary.eastTeam);

            GameObject reward = Child(go, "RewardDialog");
            // The panel is added and hidden before UIRewardDialog is added, so the reward dialog
            // starts closed.
            reward.AddComponent<dfPanel>().Hide();
            UIRewardDialog dialog = summary.RewardDialog = reward.AddComponent<UIRewardDialog>();
            dialog.closeButton = Child(reward, "Close").AddComponent<dfButton>();
            dialog.accountLevel = Child(reward, "AccountLevel").AddComponent<dfLabel>();
            dialog.characterLevel = Child(reward, "CharacterLevel").AddComponent<dfLabel>();
            dialog.rankLevel = Child(reward, "RankLevel").AddComponent<dfLabel>();
            dialog.accountAvatar = Child(reward, "AccountAvatar").AddComponent<dfTextureSprite>();
            dialog.characterAvatar = Child(reward, "CharacterAvatar").AddComponent<dfTextureSprite>();
            dialog.rankAvatar = Child(reward, "RankAvatar").AddComponent<dfTextureSprite>();
            dialog.accountProgress = Child(reward, "AccountProgress").AddComponent<dfProgressBar>();
            dialog.characterProgress = Child(reward, "CharacterProgress").AddComponent<dfProgressBar>();
            dialog.rankProgress = Child(reward, "RankProgress").AddComponent<dfProgressBar>();
        }

        /// <summary>
        /// Creates one team's panel at height y and returns its score label, winner and loser
        /// sprites and player rows through out parameters, so one call fills four summary fields.
        /// One row is built per slot, RoomLobbyLogic.SlotsPerTeam times, named Player0, Player1 and
        /// so on; a count of zero leaves the list empty. Each row gets an avatar with two
        /// backgrounds, name, kills, deaths, level, three item slots and an add-friend button.
        /// </summary>
        private static dfPanel TeamPanel(GameObject summary, string team, float y, out dfLabel score, out dfSprite winner, out dfSprite loser, out List<HUDSummaryPlayerItem> rows)
        {
            dfPanel panel = Child(summary, team).AddComponent<dfPanel>();
            panel.RelativePosition = new Vector3(0f, y, 0f);
            score = Child(panel.gameObject, "Score").AddComponent<dfLabel>();
            winner = Child(panel.gameObject, "Winner").AddComponent<dfSprite>();
            loser = Child(panel.gameObject, "Loser").AddComponent<dfSprite>();
            rows = new List<HUDSummaryPlayerItem>();
            for (int i = 0; i < RoomLobbyLogic.SlotsPerTeam; i++)
            {
                GameObject go = Child(panel.gameObject, "Player" + i);
                HUDSummaryPlayerItem row = go.AddComponent<HUDSummaryPlayerItem>();
                row.avatar = Child(go, "Avatar").AddComponent<dfTextureSprite>();
                row.avatarBackground = Child(go, "AvatarBackground").AddComponent<dfSprite>();
                row.avatarBackgroundHighlighted = Child(go, "AvatarHighlighted").AddComponent<dfSprite>();
                // Both highlight colours have alpha 255, so they are fully opaque.
                row.HighlightedPlayerName = new Color32(255, 210, 0, 255);
                row.HighlightedPlayerNameBottom = new Color32(255, 150, 0, 255);
                row.playerName = Child(go, "Name").AddComponent<dfLabel>();
                row.killsLabel = Child(go, "Kills").AddComponent<dfLabel>();
                row.deathsLabel = Child(go, "Deaths").AddComponent<dfLabel>();
                row.levelLabel = Child(go, "Level").AddComponent<dfLabel>();
                // The item slots map in order: Weapon to itemBuild1, Garment to itemBuild2,
                // Talisman to itemBuild3.
                row.itemBuild1 = Child(go, "Weapon").AddComponent<dfTextureSprite>();
                row.itemBuild2 = Child(go, "Garment").AddComponent<dfTextureSprite>();
                row.itemBuild3 = Child(go, "Talisman").AddComponent<dfTextureSprite>();
                row.AddFriendButton = Child(go, "AddFriend").AddComponent<dfButton>();
                rows.Add(row);
            }
            return panel;
        }
    }
}
