/*
 * Exercises the in-match HUD end to end. Each test builds a scene through Match (offline, enemy AI
 * switched off) or Boot (boot scene whose loading state brings in the match), then drives the game
 * through controller hits, input dispatcher calls and simulated time via EngineLoop.Run and Frame.
 * It then reads the text, visibility and values of the HUD controls. Static state shared across
 * tests (cached teams, the battle log switch, the engine loop) is cleared in Dispose, so one
 * test's heroes, handlers or log setting do not carry into the next.
 */
using System;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.HUD;
using _GUI._Daikon.HUD.Item;
using _GUI._Daikon.Item;
using _GUI._Daikon.Popup;
using Assets._Client;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._GUI._Daikon.HUD;
using Assets._Inventory.New;
using Assets._Manager;
using Assets._Shop;
using Assets.game;
using Example;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test and calls Dispose after it, so the statics below
    /// are reset once per test.
    /// </summary>
    public class HudTests : IDisposable
    {
        /// <summary>
        /// Minimal IBaseItem with settable fields, so the summary test can put weapons of chosen
        /// tiers and icons into the inventory without shop data.
        /// </summary>
        private class Equipment : IBaseItem
        {
            public Id Id { get; set; }
            public ShopCategory Category { get; set; }
            public ItemTier ItemTier { get; set; }
            public Texture2D Icon { get; set; }
        }

        /// <summary>
        /// Order matters only in that the engine loop is reset last, after the team caches and the
        /// log flag that other tests read.
        /// </summary>
        public void Dispose()
        {
            PlayerManager.CachedLocalPlayerTeam.Clear();
            PlayerManager.CachedLocalPlayerEnemyTeam.Clear();
            // The battle log test turns this on. Leaving it on would make later scenes show the
            // log controls.
            BattleLogger.DisplayBattleLog = false;
            EngineLoop.Reset();
        }

        /// <summary>The match scene (set up before it starts), the AI off.</summary>
        private static MatchScene Match(Action<MatchScene> setup = null)
        {
            // Starts from an empty loop so objects and handlers from an earlier scene do not tick
            // during this one.
            EngineLoop.Reset();
            NetworkManager.isOfflineMode = true;
            new GameObject("InitDataManager").AddComponent<InitDataManager>();
            // "Troll" becomes the local hero. Later asserts expect its name, its skills
            // (Earthquake, Stone Toss) and its 850 life.
            MatchScene scene = MatchScene.Build("Troll");
            // Runs before the first frame, so changes such as the game mode or a ticket quest are
            // in place when the scene's components first update.
            setup?.Invoke(scene);
            // One frame is needed before the enemy team is listed. The loop below would see no
            // enemies if it ran first.
            EngineLoop.Frame();
            // With AI off, enemies neither move nor attack, so life, kills and timers change only
            // through the test's own calls. The cast throws if an enemy has another controller
            // type.
            foreach (IHeroControllable enemy in PlayerManager.instance.LocalPlayerEnemyTeam)
            {
                ((HeroMasterController)enemy.Controller).heroAI.IsHeroControlledByAI = false;
            }
            return scene;
        }

        /// <summary>The boot scene, then the match loaded by the loading state.</summary>
        private static BootScene Boot(Action<MatchScene> setup)
        {
            EngineLoop.Reset();
            GameServer.Reset();
            // This name reappears as the local row on the summary screen.
            PlayerAccount.PlayerName = "Aria";
            BootScene boot = BootScene.Build();
            // Subscribed before the loop runs, so when the "Game" level loads the match scene is
            // built and handed to setup. Tests read it back through their closure.
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    setup(MatchScene.Build());
                }
            };
            // A tenth of a second lets the boot scene finish starting before the state change
            // below.
            EngineLoop.Run(0.1f);
            GameStateManager.GoToState(GameStateType.LoadingGame);
            // After this frame the level has loaded and setup has run, so callers can use their
            // scene straight away.
            EngineLoop.Frame();
            return boot;
        }

        /// <summary>
        /// Throws InvalidCastException if the local hero is not a Hero.
        /// </summary>
        private static Hero Local => (Hero)PlayerManager.instance.LocalHero;

        /// <summary>
        /// Every enemy used here is placed at (-7, 0, 0) through MatchTests.Enemy.
        /// </summary>
        private static Hero Enemy(int index) => MatchTests.Enemy(index, new Vector3(-7f, 0f, 0f));

        /// <summary>
        /// Each battle log line is a dfLabel under the console window's first child control, read
        /// back in display order. A child of another type makes the cast throw.
        /// </summary>
        private static string[] Lines(MatchScene scene) => scene.BattleLog.ConsoleWindow.Controls[0].Controls.Select(c => ((dfLabel)c).Text).ToArray();

        [Fact]
        public void ThePlayerPanelShowsLifeManaGoldScoreAndLevelAndCountsDownTheRespawn()
        {
            // Local hero: 850 life, 300 mana. 130 damage leaves 750, and 100 lost mana leaves 200.
            // The kill gives one kill and level 2.
            MatchScene scene = Match();
            HUDPlayer panel = scene.Player;
            Hero enemy = Enemy(0);
            Local.Gold = 120f;
            Local.LostMana = 100f;
            Local.Controller.HandleHit(130f, enemy, null);
            enemy.Controller.HandleHit(100000f, Local, null);
            EngineLoop.Run(0.5f);

            Assert.Equal(new[] { "750/850", "200/300", "120", "1", "0", "2" }, new[] { panel.hpText.Text, panel.manaText.Text, panel.gold.Text, panel.kills.Text, panel.deaths.Text, panel.level.Text });
            // 750/850 is about 0.882, hence the narrow range rather than an exact value.
            Assert.InRange(panel.HPProgressBar.Value, 0.87f, 0.89f);

            Local.Controller.HandleHit(100000f, enemy, null);
            EngineLoop.Run(0.5f);
            HUDRespawn respawn = scene.Layout.HudRespawn;
            // Half a second after dying the countdown reads 3, one second later 2, and after two
            // more the hero is back with half life (425 of 850).
            Assert.Equal(new[] { "1", "3" }, new[] { panel.deaths.Text, respawn.counterLabel.Text });
            Assert.True(respawn.IsVisible);
            Assert.True(panel.HPProgressBar.Value < 0.01f);
            EngineLoop.Run(1f);
            Assert.Equal("2", respawn.counterLabel.Text);
            EngineLoop.Run(2f);
            Assert.False(respawn.IsVisible);
            Assert.Equal("425/850", panel.hpText.Text);
        }

        [Fact]
        public void SelectingAnotherEntityShowsItsPanelSkillsAndTarget()
        {
            MatchScene scene = Match();
            HUDPlayer panel = scene.Player;
            Hero enemy = Enemy(0);

            // Selecting a foe switches life, avatar and skill buttons to it. The target panel
            // follows its AttackTarget, which is set directly here.
            panel.SelectEntity(enemy);
            EngineLoop.Frame();
            Assert.Same(enemy, panel.SelectedHero);
            Assert.Equal("700/700", panel.hpText.Text);
            Assert.Same(enemy.Icon, panel.Avatar);
            Assert.Same(enemy.GetSkill(0), scene.Skills.items[0].Skill);
            enemy.AttackTarget = Local;
            Assert.Same(Local, scene.Layout.HudTarget.Target);
            Assert.True(scene.Layout.HudTarget.IsVisible);

            // The vendor is not a hero, so SelectedHero becomes null and the hero-only gold, level
            // and mana fields are hidden or blank.
            panel.SelectEntity(scene.Vendor);
            Assert.Null(panel.SelectedHero);
            Assert.False(panel.gold.IsVisible);
            Assert.False(panel.level.IsVisible);
            Assert.Equal("", panel.manaText.Text);

            // OnHeroStats always returns the panel to the local hero.
            panel.OnHeroStats();
            Assert.Same(Local, panel.SelectedHero);
            Assert.True(panel.gold.IsVisible);
        }

        [Fact]
        public void TheScoreBannerShowsVictoryForTheLocalTeamAndDefeatOtherwise()
        {
            MatchScene scene = Match();
            HUDScore score = scene.Layout.HudScore;
            Assert.False(score.IsVisible);

            // The local hero is on West, so a West win shows victory. Calling EndGame again flips
            // the banner to defeat.
            GameManager.instance.EndGame(Team.West);
            Assert.True(score.IsVisible);
            Assert.Equal(new[] { true, false }, new[] { score.victory.IsVisible, score.defeat.IsVisible });

            GameManager.instance.EndGame(Team.East);
            Assert.Equal(new[] { false, true }, new[] { score.victory.IsVisible, score.defeat.IsVisible });
        }

        [Fact]
        public void TheResultsShowTheClockAndTheKillPointsOrTicketsOfTheMode()
        {
            MatchScene scene = Match();
            HUDResults results = scene.Results;
            // Three seconds of play show as "00:03". One kill by the local hero scores 1 for blue,
            // the local side.
            EngineLoop.Run(3f);
            Enemy(0).Controller.HandleHit(100000f, Local, null);
            EngineLoop.Frame();
            Assert.Equal(new[] { "00:03", "1", "0" }, new[] { results.timeSpriteText.Text, results.labelScoreTeamBlue.Text, results.labelScoreTeamRed.Text });
            Assert.False(results.labelTicketsTeamBlue.gameObject.activeSelf);

            // Second scene in the same test: Match resets the loop, and the setup switches the
            // mode to ConquestPoint.
            scene = Match(s =>
            {
                UnityEngine.Object.FindObjectOfType<InGameSettings>().gameMode = GameMode.ConquestPoint;
                var conquest = BootScene.Child(s.Root, "Conquest");
                // The child is deactivated before AddComponent, so the quest's Unity start-up
                // callbacks run only on reactivation, after tickets is already 2.
                conquest.SetActive(false);
                conquest.AddComponent<TicketCaptureQuest>().tickets = 2;
                conquest.SetActive(true);
            });
            results = scene.Results;
            EngineLoop.Frame();
            int drops = 0;
            // Subscribed after the first frame, so only drops caused by the deaths below are
            // counted.
            results.OnBlueTeamTicketDrop += () => drops++;
            Assert.Equal(new[] { "2", "2" }, new[] { results.labelTicketsTeamBlue.Text, results.labelTicketsTeamRed.Text });
            Assert.False(results.labelScoreTeamBlue.gameObject.activeSelf);

            // Each local death takes one blue ticket (2 to 1) and raises the drop event once. Red
            // keeps 2.
            Local.Controller.HandleHit(100000f, Enemy(0), null);
            Assert.Equal(new[] { "1", "2" }, new[] { results.labelTicketsTeamBlue.Text, results.labelTicketsTeamRed.Text });
            Assert.Equal(1, drops);
            // Gives the local hero time to respawn before the second death.
            EngineLoop.Run(6f);
            Local.Controller.HandleHit(100000f, Enemy(0), null);
            // At 0 blue tickets the match ends with East as the winner.
            Assert.Equal("0", results.labelTicketsTeamBlue.Text);
            Assert.Equal(Team.East, GameManager.instance.Winner);
        }

        [Fact]
        public void AQuickMessageShowsForItsTime()
        {
            MatchScene scene = Match();
            HUDQuickMessage message = scene.Layout.HUDQuickMessage;
            // Shown for 2 s. At 1.5 s it is still up, and by 2.1 s it is hidden with its text
            // cleared.
            message.Show(2f, "Capture the point");
            EngineLoop.Run(1.5f);
            Assert.True(message.IsVisible);
            Assert.Equal("Capture the point", message.labelMessage.Text);
            EngineLoop.Run(0.6f);
            Assert.False(message.IsVisible);
            Assert.Equal("", message.labelMessage.Text);
        }

        [Fact]
        public void TheQuitPromptHidesOnNoAndLeavesTheMatchOnYes()
        {
            MatchScene scene = null;
            // Boot is needed here because quitting goes through the boot scene's popup and its
            // game states.
            BootScene boot = Boot(s => scene = s);
            int quits = 0;
            HUDQuitGame.onQuit += () => quits++;
            Assert.True(scene.QuitButton.DoClick());
            Assert.True(scene.Quit.IsVisible);
            Assert.True(boot.Popup.IsVisible);
            Assert.Equal(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, boot.Popup.CurrentPopupType);

            // Buttons[1] declines: prompt and popup hide and the game stays in PlayingGame.
            boot.Popup.Buttons[1].DoClick();
            Assert.False(scene.Quit.IsVisible);
            Assert.False(boot.Popup.IsVisible);
            Assert.Equal(GameStateType.PlayingGame, GameStateManager.Current.Type);

            scene.QuitButton.DoClick();
            // Buttons[0] confirms. After one frame onQuit has fired once, the state is MainMenu,
            // every Hero object is gone and no summary is shown.
            boot.Popup.Buttons[0].DoClick();
            EngineLoop.Frame();
            Assert.Equal(1, quits);
            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Hero>());
            Assert.False(boot.Summary.IsVisible);
        }

        [Fact]
        public void TheBattleLogShowsHitsKillsAndLevelUpsOnceEachAndToggles()
        {
            MatchScene scene = Match();
            Hero enemy = Enemy(0);
            // The static history is cleared so the boost count below sees only this test's lines.
            BattleLogger.LogHistory.Clear();
            BattleLogger.DisplayBattleLog = true;
            enemy.Controller.HandleHit(120f, Local, null);
            // A 120 hit is logged as 100 damage with life going from 700 to 600, so the line
            // reports damage after reduction and both life values.
            Assert.Equal("[color #8C3EF9]Troll (Troll)[/color] hits [color #75B1F9]Swordsman (Swordsman)[/color] for [color #FF3C28]100[/color] damage [color #FFE65A](700 -> 600)[/color].", Lines(scene).Last());

            // The kill adds three lines in this order (death, level up, killed-by), each once,
            // after the two earlier lines.
            enemy.Controller.HandleHit(100000f, Local, null);
            Assert.Equal(new[]
            {
                "[color #75B1F9]Swordsman (Swordsman)[/color] died.",
                "[color #8C3EF9]Troll (Troll)[/color] level up.",
                "[color #FFA000][color #75B1F9]Swordsman (Swordsman)[/color] killed by [color #8C3EF9]Troll (Troll)[/color].[/color]"
            }, Lines(scene).Skip(2));

            Local.Gold = 200f;
            // The item needs gold, hence 200 before buying from the vendor.
            PlayerManager.InputDispatcher.BuyItem(new Id("DualColorTabbaco"), scene.Vendor.Id);
            PlayerManager.InputDispatcher.UseItem(new Id("DualColorTabbaco"), 0, new SkillParams());
            // The item adds two boost lines to the history but only one console line, giving six
            // lines in all.
            Assert.Equal("[color #8C3EF9]Troll (Troll)[/color] gain [color #1C83B7]DualColorTabbaco[/color] boost.", Lines(scene).Last());
            Assert.Equal(6, Lines(scene).Length);
            Assert.Equal(2, BattleLogger.LogHistory.Count(line => line.EndsWith("boost.")));

            Assert.True(scene.BattleLog.ConsoleWindow.IsVisible);
            // Hiding parks the console window at y = 4000 rather than only clearing visibility. A
            // second click shows it again.
            scene.BattleLog.ToggleButton.DoClick();
            Assert.False(scene.BattleLog.ConsoleWindow.IsVisible);
            Assert.Equal(4000f, scene.BattleLog.ConsoleWindow.RelativePosition.y);
            scene.BattleLog.ToggleButton.DoClick();
            Assert.True(scene.BattleLog.ConsoleWindow.IsVisible);
            // Turning the log off also hides its toggle button.
            BattleLogger.DisplayBattleLog = false;
            Assert.False(scene.BattleLog.ToggleButton.IsVisible);
        }

        [Fact]
        public void ASkillButtonShowsItsCooldownLevelManaAndWhenTheManaIsShort()
        {
            MatchScene scene = Match();
            SkillHUDItem earthquake = scene.Skills.items[0];
            SkillHUDItem stoneToss = scene.Skills.items[1];
            EngineLoop.Frame();
            // Level 1 and a mana cost of 60 show before any cast, with the cooldown overlay
            // inactive and no skill point to spend.
            Assert.Equal(new[] { "1", "60" }, new[] { earthquake.level.Text, earthquake.oomLabel.Text });
            Assert.False(earthquake.cooldown.gameObject.activeSelf);
            Assert.False(stoneToss.plus.IsVisible);

            PlayerManager.InputDispatcher.UseSkill(0, new SkillParams());
            EngineLoop.Run(2.5f);
            Assert.True(earthquake.cooldown.gameObject.activeSelf);
            // Precision 1 compares after rounding to one decimal place. Cooldown fill and label
            // are read 2.5 s after the cast.
            Assert.Equal(0.75f, earthquake.cooldown.FillAmount, 1);
            Assert.Equal("8", earthquake.cooldownLabel.Text);

            // Emptying the mana marks Stone Toss as out of mana. Earthquake, still cooling down,
            // shows no such mark.
            Local.LostMana = Local.MaxMana;
            EngineLoop.Frame();
            Assert.True(stoneToss.oom.gameObject.activeSelf);
            Assert.False(earthquake.oom.gameObject.activeSelf);

            // 100 experience gives a skill point, so the plus button appears. Spending it raises
            // Stone Toss to 2 and hides the button.
            Local.AddExperience(100f);
            Assert.True(stoneToss.plus.IsVisible);
            stoneToss.plus.DoClick();
            EngineLoop.Frame();
            Assert.Equal("2", stoneToss.level.Text);
            Assert.False(stoneToss.plus.IsVisible);
        }

        [Fact]
        public void AFreshSkillButtonSetInactiveTakesTheInactiveMaterial()
        {
            // Built by hand, without a match. The object stays inactive until icon, material and
            // inactive shader are set.
            EngineLoop.Reset();
            var go = new GameObject("Skill");
            go.SetActive(false);
            SkillHUDItem item = go.AddComponent<SkillHUDItem>();
            item.icon = go.AddComponent<dfTextureSprite>();
            var material = item.icon.Material = new Material(Shader.Find("Icon"));
            item.shaderInactive = Shader.Find("Grey");
            // On activation the item clears the icon's material.
            go.SetActive(true);
            Assert.Null(item.icon.Material);

            // Setting IsActive false puts the saved material back and gives it the inactive
            // shader.
            item.IsActive = false;
            Assert.Same(material, item.icon.Material);
            Assert.Same(item.shaderInactive, material.shader);
        }

        [Fact]
        public void TheChannelingBarStartsAheadByItsForcedProgress()
        {
            MatchScene scene = Match();
            ChannelingHUDItem bar = scene.Channeling;
            // Forced progress of 1 s on a 2 s channel starts the bar half full. After 0.5 s it is
            // about (1 + 0.5) / 2 = 0.75, and the panel is hidden once the remaining second has
            // passed.
            bar.StartChanneling(2f, Local.GetSkill(0), 1f);
            Assert.Equal("1", bar.TimeLabel.Text);
            EngineLoop.Run(0.5f);
            Assert.InRange(bar.ProgressBar.Value, 0.74f, 0.77f);
            Assert.Equal("1", bar.TimeLabel.Text);
            EngineLoop.Run(0.6f);
            Assert.False(bar.GetComponent<dfPanel>().IsVisible);
        }

        [Fact]
        public void ClickingASkillButtonCastsTheSkillAtTheHerosAttackTarget()
        {
            MatchScene scene = Match();
            Hero enemy = Enemy(0);
            SkillHUDItem stoneToss = scene.Skills.items[1];
            // Sets the enemy as the attack target, so the button click casts Stone Toss at it with
            // no extra target input.
            PlayerManager.InputDispatcher.AttackOrFollow(enemy);
            Assert.True(stoneToss.iconButton.DoClick());
            EngineLoop.Run(0.3f);
            Assert.True(stoneToss.cooldown.gameObject.activeSelf);
            // The enemy's move speed of 3.5 after 0.3 s shows the skill reached it.
            Assert.Equal(3.5f, enemy.MoveSpeed, 2);
        }

        [Fact]
        public void TheBoostsPanelShowsAnItemForEachBoostOfTheSelectedEntity()
        {
            MatchScene scene = Match();
            dfControl boosts = scene.Layout.BoostQueue.Control;
            Local.Gold = 200f;
            // The item applies two boosts. Each appears as a sprite whose texture is named after
            // the item.
            PlayerManager.InputDispatcher.BuyItem(new Id("BlackthornNCoffe"), scene.Vendor.Id);
            PlayerManager.InputDispatcher.UseItem(new Id("BlackthornNCoffe"), 0, new SkillParams());
            Assert.Equal(new[] { "BlackthornNCoffe", "BlackthornNCoffe" }, boosts.Controls.Select(c => ((dfTextureSprite)c).Texture.name));

            // The panel follows the selected entity: empty for the unboosted enemy, and both
            // sprites again after returning to the local hero.
            scene.Player.SelectEntity(Enemy(0));
            Assert.Empty(boosts.Controls);
            scene.Player.OnHeroStats();
            Assert.Equal(2, boosts.Controls.Count);
            // After 8.1 s both boosts have expired and their sprites are removed.
            EngineLoop.Run(8.1f);
            Assert.Empty(boosts.Controls);
        }

        [Fact]
        public void AHerosBarShowsLifeMarksTeamColourAndTheHarmfulEffectWearingOff()
        {
            MatchScene scene = Match();
            Hero enemy = Enemy(0);
            // One frame lets the bars be created for the spawned enemy. Three bars exist in total.
            EngineLoop.Frame();
            HeroHUDItem local = scene.Layout.HeroBars.Single(b => b.Hero == (IHeroControllable)Local);
            HeroHUDItem foe = scene.Layout.HeroBars.Single(b => b.Hero == (IHeroControllable)enemy);
            Assert.Equal(3, scene.Layout.HeroBars.Count);
            Assert.Equal(new[] { 15, 12 }, new[] { local.progressBar.SplitLevel, foe.progressBar.SplitLevel });
            // Bar names take the team colour: West for the local hero, East for the foe.
            Assert.Equal(new[] { Entity.westColor, Entity.eastColor }, new[] { local.playerName.color, foe.playerName.color });
            Assert.Equal(new[] { "Troll", "1" }, new[] { local.PlayerName, local.Level });

            // Neither the armor boost nor the stun the hero puts on itself drives the effect
            // display, which stays at 0.
            Local.Controller.HandleEntityBoost(new EntityBoost(10f, true, BoostType.Armor, 2f, enemy, null));
            Local.Controller.HandleEntityBoost(new EntityBoost(1f, false, BoostType.Stunned, 2f, Local, null));
            Assert.Equal(0f, local.levelAndBoost.EffectProgress);
            // A 2 s stun from the enemy does. After 1 s the effect progress is 0.5, and after 2.1
            // s it is back to 0.
            Local.Controller.HandleEntityBoost(new EntityBoost(1f, false, BoostType.Stunned, 2f, enemy, null));
            EngineLoop.Run(1f);
            Assert.Equal(BoostType.Stunned, local.levelAndBoost.EffectType);
            Assert.Equal(0.5f, local.levelAndBoost.EffectProgress, 1);
            EngineLoop.Run(1.1f);
            Assert.Equal(0f, local.levelAndBoost.EffectProgress);
        }

        [Fact]
        public void TheSummaryShowsTheTeamsScoresTimeWinnerAndRowsAndLeavesForTheMainMenu()
        {
            var sword = new Texture2D(8, 8, TextureFormat.RGB24, false);
            // The death match is cut to 2 s so the summary comes up quickly.
            BootScene boot = Boot(s => UnityEngine.Object.FindObjectOfType<DeathMatchQuest>().matchTime = 2f);
            var mainMenu = BootScene.Child(boot.MenuLayout.gameObject, "MainMenu");
            // A hidden main menu panel, registered with the layout, gives the exit button a menu
            // to open.
            mainMenu.AddComponent<dfPanel>().Hide();
            boot.MenuLayout.menuItems.Add(new UIMenuItem { Type = UIMenuType.MainMenu, Menu = mainMenu.AddComponent<UIMenu>() });
            // Tier 1 dagger and tier 2 sword. The summary row shows the sword in the first build
            // slot and leaves the second slot hidden.
            Local.Inventory.AddItem(new Equipment { Id = new Id("dagger"), Category = ShopCategory.Weapon, ItemTier = ItemTier.Tier1, Icon = new Texture2D(8, 8, TextureFormat.RGB24, false) });
            Local.Inventory.AddItem(new Equipment { Id = new Id("sword"), Category = ShopCategory.Weapon, ItemTier = ItemTier.Tier2, Icon = sword });
            EngineLoop.Frame();
            Enemy(1).Controller.HandleHit(100000f, Local, null);
            // 2.1 s passes the 2 s match time. Multiplayer is then flagged, and five more seconds
            // bring the summary screen up.
            EngineLoop.Run(2.1f);
            PlayerManager.CachedIsMultiplayer = true;
            EngineLoop.Run(5f);

            var summary = boot.Summary;
            Assert.Equal("[Summary screen]", boot.Describe());
            // Clock, scores and winner icons reflect the 2 s match and the single kill by West.
            Assert.Equal(new[] { "00:02", "1", "0" }, new[] { summary.timerLabel.Text, summary.westTeamScoreLabel.Text, summary.eastTeamScoreLabel.Text });
            Assert.True(summary.westTeamWinnerIcon.IsVisible && summary.eastTeamLoserIcon.IsVisible && !summary.eastTeamWinnerIcon.IsVisible);
            HUDSummaryPlayerItem you = summary.westTeam[0];
            Assert.Equal(new[] { "Aria", "1", "0", "2" }, new[] { you.playerName.Text, you.killsLabel.Text, you.deathsLabel.Text, you.levelLabel.Text });
            Assert.Equal("Troll", you.avatar.Texture.name);
            Assert.Same(sword, you.itemBuild1.Texture);
            Assert.False(you.itemBuild2.IsVisible);
            // The local row is highlighted and offers no add-friend button. The Dryad row on East
            // does.
            Assert.True(you.avatarBackgroundHighlighted.IsVisible);
            Assert.False(you.AddFriendButton.IsVisible);
            HUDSummaryPlayerItem dryad = summary.eastTeam[1];
            Assert.Equal(new[] { "Dryad", "0", "1" }, new[] { dryad.playerName.Text, dryad.killsLabel.Text, dryad.deathsLabel.Text });

            // Clicking sends a friend invitation through XmppClient and hides the button.
            Assert.True(dryad.AddFriendButton.DoClick());
            Assert.True(XmppClient.instance.IsUserInvitedToFriends("Dryad"));
            Assert.False(dryad.AddFriendButton.IsVisible);

            // The exit button's parent stays hidden for the first seconds of the summary and shows
            // 2 s later.
            Assert.False(summary.exitButton.Parent.IsVisible);
            EngineLoop.Run(2f);
            Assert.True(summary.exitButton.Parent.IsVisible);
            summary.exitButton.DoClick();
            // Leaving opens the main menu screens, sets the MainMenu state and clears the cached
            // local team. The engine loop recorded no exceptions during the whole run.
            Assert.Equal("[MainMenu screen] [Play screen]", boot.Describe());
            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            Assert.Empty(PlayerManager.CachedLocalPlayerTeam);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
