/*
 * Shows the end-of-match summary screen using the match results cached in PlayerManager. BringIn
 * calls Initialize, which fills the score and timer labels, moves the winning team's panel to the
 * higher of the two panel positions, shows the winner and loser icons and sets up one HUD item for
 * each player slot. The public reward methods pass straight through to RewardDialog. The exit
 * button's parent is shown two seconds after Show, or when the reward dialog reports that it has
 * closed. The static instance is set in Awake and cleared in OnDestroy.
 */
namespace Assets._GUI._Daikon.Menu.Summary
{
    using global::_GUI._Daikon.Core;
    using global::_GUI._Daikon.Item;
    using _GUI._Daikon.Popup;
    using Assets._Client;
    using Assets._Manager;
    using Assets.Daikon_Forge.Tweening.Scripts;
    using Galmetec.ServerEngine.Client.Model;
    using QuickgameData;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class UISummary : UIMenu
    {
        /// <summary>
        /// Refilled from PlayerManager.CachedLocalPlayerEnemyTeam on every Initialize, so entries
        /// from an earlier match never carry over.
        /// </summary>
        private List<HeroSummaryContainer> enemyTeam = new List<HeroSummaryContainer>();
        public dfButton exitButton;
        public UIRewardDialog RewardDialog;
        public dfSprite resultsBG;
        private List<HeroSummaryContainer> playerTeam = new List<HeroSummaryContainer>();
        /// <summary>
        /// Holds the most recently awakened summary; OnDestroy resets it to null.
        /// </summary>
        public static UISummary instance;
        public dfSprite eastTeamLoserIcon;
        public dfSprite eastTeamWinnerIcon;
        public dfLabel eastTeamScoreLabel;
        public dfPanel eastTeamPanel;
        public dfSprite westTeamLoserIcon;
        public dfSprite westTeamWinnerIcon;
        public dfLabel westTeamScoreLabel;
        public dfPanel westTeamPanel;
        public dfLabel timerLabel;
        /// <summary>
        /// Indexed by each player's slot in SetupPlayer, so it needs an item for every slot a
        /// cached player can have; otherwise the indexer throws.
        /// </summary>
        public List<HUDSummaryPlayerItem> eastTeam;
        public List<HUDSummaryPlayerItem> westTeam;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // RewardDialog must be assigned before Awake runs. The matching unsubscribe is in
            // OnDestroy.
            this.RewardDialog.onRewardsClosed += new Action(this.OnRewardsClosed);
        }

        private IEnumerator FocusButton(dfControl button)
        {
            // Waits until the end of the frame before focusing, rather than focusing at once
            // inside OnRewardsClosed.
            yield return new WaitForEndOfFrame();
            button.Focus();
        }

        private IEnumerator ShowButtonIn(int i)
        {
            // Waits i whole seconds; Show passes 2.
            yield return new WaitForSeconds(i);
            this.exitButton.Parent.Show();
        }

        public override void BringIn()
        {
            // Initialize runs before base.BringIn, so the labels, icons and panel positions are
            // already set when the menu comes in.
            this.Initialize();
            base.BringIn();
            if (InputManager.InputType == InputType.Pad)
                dfGUIManager.SetFocus(this.exitButton);
        }

        public void Close()
        {
            this.Hide();
            Singleton<PlayerManager>.instance.ClearPlayersData();
            MainMenuState.instance.CheckGameVersionAndShowMessages();
            PersistentSingleton<SocialManager>.instance.ShowRateAppPopup();
        }

        public void DisplayExitButton(bool display)
        {
            if (display)
                this.exitButton.Parent.Show();
            else
                this.exitButton.Parent.Hide();
        }

        private void Initialize()
        {
            // All four icons are hidden first, so only the pair chosen below is visible after a
            // repeat call.
            this.eastTeamWinnerIcon.Hide();
            this.eastTeamLoserIcon.Hide();
            this.westTeamWinnerIcon.Hide();
            this.westTeamLoserIcon.Hide();
            this.enemyTeam.Clear();
            this.playerTeam.Clear();
            this.enemyTeam.AddRange(PlayerManager.CachedLocalPlayerEnemyTeam);
            this.playerTeam.AddRange(PlayerManager.CachedLocalPlayerTeam);
            // Both positions are read before either panel moves, so the swap below uses the
            // original values.
            Vector3 westPanelPosition = this.westTeamPanel.Position;
            Vector3 eastPanelPosition = this.eastTeamPanel.Position;
            // In ConquestPoint the loser's points are set to zero in the shared PlayerManager
            // cache, not only on the label. If the winner is neither West nor East, both scores
            // are left as they are.
            if (PlayerManager.CachedMode == GameMode.ConquestPoint)
            {
                if (PlayerManager.CachedWinnerTeam == Team.West)
                    PlayerManager.CachedEastTeamPoints = 0;
                else if (PlayerManager.CachedWinnerTeam == Team.East)
                    PlayerManager.CachedWestTeamPoints = 0;
            }
            // The score is cast to int, and anything at or below zero is shown as 0.
            this.westTeamScoreLabel.Text = ((int)PlayerManager.CachedWestTeamPoints <= 0 ? 0 : (int)PlayerManager.CachedWestTeamPoints).ToString();
            this.eastTeamScoreLabel.Text = ((int)PlayerManager.CachedEastTeamPoints <= 0 ? 0 : (int)PlayerManager.CachedEastTeamPoints).ToString();
            int gameSeconds = (int)PlayerManager.CachedGameTime;
            // Splits the seconds into minutes and remainder, each padded to two digits; for
            // example, 125 seconds gives 2 and 125 - 120 = 5, shown as "02:05".
            this.timerLabel.Text = (gameSeconds / 60).ToString("00") + ":" + (gameSeconds - gameSeconds / 60 * 60).ToString("00");
            // The winner gets whichever panel position has the greater y. For example, if west y
            // is 100 and east y is 300 and West wins, West moves to the east position (y 300) and
            // East moves to y 100. Any result other than West, including no winner, goes through
            // the East branch.
            if (PlayerManager.CachedWinnerTeam == Team.West)
            {
                this.westTeamPanel.Position = westPanelPosition.y > eastPanelPosition.y ? westPanelPosition : eastPanelPosition;
                this.eastTeamPanel.Position = westPanelPosition.y > eastPanelPosition.y ? eastPanelPosition : westPanelPosition;
                this.westTeamWinnerIcon.Show();
                this.eastTeamLoserIcon.Show();
            }
            else
            {
                this.eastTeamPanel.Position = westPanelPosition.y > eastPanelPosition.y ? westPanelPosition : eastPanelPosition;
                this.westTeamPanel.Position = westPanelPosition.y > eastPanelPosition.y ? eastPanelPosition : westPanelPosition;
                this.eastTeamWinnerIcon.Show();
                this.westTeamLoserIcon.Show();
            }
            // The HUD items are set up only after both lists have been refilled above.
            this.SetupPlayersList(this.playerTeam, this.enemyTeam);
        }

        public void OnExitButton(dfControl control, dfMouseEventArgs mouseEvent)
        {
            this.Close();
        }

        public void OnFacebookShareClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            PersistentSingleton<SocialManager>.instance.Share(SharingPlatform.Facebook, SharingSubject.Scores);
        }

        public void OnTwitterShareClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            PersistentSingleton<SocialManager>.instance.Share(SharingPlatform.Twitter, SharingSubject.Scores);
        }

        private void OnDestroy()
        {
            UISummary.instance = null;
            // The instance is cleared before this check, so it is reset even when RewardDialog is
            // unassigned.
            if (this.RewardDialog == null)
                return;
            this.RewardDialog.onRewardsClosed -= new Action(this.OnRewardsClosed);
        }

        private void OnRewardsClosed()
        {
            this.exitButton.Parent.Show();
            // Keyboard and mouse input only gets the button shown; pad input also gets focus, one
            // frame later.
            if (InputManager.InputType != InputType.Pad)
                return;
            this.StartCoroutine(this.FocusButton(this.exitButton));
        }

        public void RefreshPlayersList()
        {
            // Refreshes every HUD item in both lists, including any slot that was not set up in
            // this match.
            for (int index = 0; index < this.westTeam.Count; ++index)
                this.westTeam[index].Refresh();
            for (int index = 0; index < this.eastTeam.Count; ++index)
                this.eastTeam[index].Refresh();
        }

        public void SetAccountLevel(int currentLevel)
        {
            this.RewardDialog.SetAccountLevel(currentLevel);
        }

        public void SetCharacterLevel(int level)
        {
            this.RewardDialog.SetCharacterLevel(level);
        }

        public void SetRankProgress(int rank)
        {
            this.RewardDialog.SetRankLevel(rank);
        }

        public void SetupAccountAvatar(Texture2D texture)
        {
            this.RewardDialog.SetupAccountAvatar(texture);
        }

        public void SetupAccountProgressBar(List<dfTweenComponentData<float>> tweenData)
        {
            this.RewardDialog.SetupAccountProgressBar(tweenData);
        }

        public void SetupCharacterAvatar(Texture2D avatar)
        {
            this.RewardDialog.SetupCharacterAvatar(avatar);
        }

        public void SetupCharacterProgressBar(List<dfTweenComponentData<float>> tweenData)
        {
            this.RewardDialog.SetupCharacterProgressBar(tweenData);
        }

        public void SetupRankAvatar(Texture2D texture)
        {
            this.RewardDialog.SetupRankAvatar(texture);
        }

        public void SetupRankProgressBar(List<dfTweenComponentData<float>> tweenData)
        {
            this.RewardDialog.SetupRankProgressBar(tweenData);
        }

        /// <summary>
        /// A player whose team is neither West nor East is skipped. CachedIsMultiplayer is passed
        /// to each item unchanged.
        /// </summary>
        private void SetupPlayer(HeroSummaryContainer player, bool isBot)
        {
            if (player.EntityTeam == Team.West)
                this.westTeam[player.slot].Init(player, PlayerManager.CachedIsMultiplayer, isBot);
            else if (player.EntityTeam == Team.East)
                this.eastTeam[player.slot].Init(player, PlayerManager.CachedIsMultiplayer, isBot);
        }

        private void SetupPlayersList(List<HeroSummaryContainer> playerTeam, List<HeroSummaryContainer> enemyTeam)
        {
            RoomTag cachedRoomTag = PlayerManager.CachedRoomTag;
            // The local player's own team is never flagged as bots.
            for (int index = 0; index < playerTeam.Count; ++index)
                this.SetupPlayer(playerTeam[index], false);
            // Enemies count as bots only when the cached room tag is BotsCompetitive, BotsBalanced
            // or BotsHardcore.
            for (int index = 0; index < enemyTeam.Count; ++index)
                this.SetupPlayer(enemyTeam[index], cachedRoomTag == RoomTag.BotsCompetitive || cachedRoomTag == RoomTag.BotsBalanced || cachedRoomTag == RoomTag.BotsHardcore);
        }

        public void ShowRewardDialog(Reward reward)
        {
            this.RewardDialog.Show(reward);
        }

        public void UpdateRankProgressValueOnTweenEnd()
        {
            this.RewardDialog.UpdateRankProgressValueOnTweenEnd();
        }

        public float ProgressBarUpdateTime
        {
            get
            {
                // Read from RewardDialog on each access; nothing is stored here.
                return this.RewardDialog.ProgressBarsFillupTime;
            }
        }

        public override void Show()
        {
            base.Show();
            // Starts the exit button timer on every Show, whether or not the reward dialog has
            // closed.
            this.StartCoroutine(this.ShowButtonIn(2));
        }
    }
}
