using System;
using System.Linq;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Item;
using Assets._Controllable.BasicEntity;
using Assets._GUI._Daikon.Menu.Summary;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets._Network.Tools;
using Assets.game;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using ExitGames.Client.Photon;
using GameServerStandIn;
using MatchmakingClient;
using QuickgameData;
using XmppStandIn;
using Galmetec.ServerEngine.Client.Model;
using Billing;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Example
{
    /// <summary>
    /// The start: builds the boot scene, opens the login screen's quit prompt with Escape and
    /// answers No, runs the frame loop through the login with the name
    /// given as the first argument (or the suggested one), and prints what the player sees (the
    /// main menu's header, the friends panel, the profile's hero grid and a hero's equipment page,
    /// and the region the probe chooses when the region settings are given), the out-of-match
    /// jobs (ad bonus, salvage, shop, a friend's account page, mini friends); then plays from the
    /// play menu (a quick game's search, the room lobby and its start) an offline match (or with
    /// --tutorial the tutorial map) and comes back to the main menu.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool tutorial = args.Contains("--tutorial");
            args = args.Where(a => a != "--tutorial").ToArray();
            BootScene scene = BootScene.Build();
            if (Environment.GetEnvironmentVariable("REGION_US_URL") != null || Environment.GetEnvironmentVariable("REGION_EU_URL") != null)
            {
                RegionSelector.RegionInfo chosen = null;
                BootScene.Child(scene.Root, "RegionSelector").AddComponent<RegionSelector>().onRegionDetermined = region => chosen = region;
                for (int frame = 0; frame < 1000 && chosen == null; frame++)
                {
                    EngineLoop.Frame();
                    System.Threading.Thread.Sleep(10);
                }
                Console.WriteLine("Region chosen: " + (chosen == null ? "none yet" : chosen.Region.ToString()));
            }
            EngineLoop.Run(0.1f);
            Console.WriteLine("Language: " + scene.Language.LanguageCode + " (available: " + string.Join(", ", scene.Language.availableLanguages) + ")");
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Suggested name: " + scene.Login.textFieldUsernameMobile.Text);
            Input.SetKeyDown(KeyCode.Escape);
            EngineLoop.Frame();
            Console.WriteLine("Escape pressed; screen: " + scene.Describe() + "; answering No");
            scene.Popup.Buttons[1].DoClick();

            if (args.Length > 0)
            {
                scene.Login.textFieldUsernameMobile.Text = args[0];
            }
            Console.WriteLine("Name typed: \"" + scene.Login.textFieldUsernameMobile.Text + "\"; clicking OK");
            scene.Login.buttonOK.DoClick();
            Console.WriteLine("Screen: " + scene.Describe());

            for (int frame = 0; frame < 300 && GameStateManager.Current.Type != GameStateType.MainMenu; frame++)
            {
                EngineLoop.Frame();
            }
            EngineLoop.Run(0.1f);

            Console.WriteLine("Game state: " + GameStateManager.Current.Type);
            Console.WriteLine("Screen: " + scene.Describe());
            UserProfile profile = ServiceManager.OutGameUserProfile;
            if (profile == null)
            {
                Console.WriteLine("Not logged in: the login screen stays.");
                return 1;
            }
            Console.WriteLine("Server answered: user #" + profile.UserId + " \"" + profile.Username + "\", account level " + profile.AccountLevel);
            Console.WriteLine("Header: " + scene.DescribeHeader());
            ShowFriends(scene);
            ShowProfile(scene);
            ShowOutOfMatch(scene);
            if (tutorial)
            {
                PlayTutorial();
            }
            else
            {
                PlayOfflineMatch(scene);
            }
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Header: " + scene.DescribeHeader());
            return 0;
        }

        /// <summary>The profile button opens the hero grid; the first hero's card opens its equipment page.</summary>
        private static void ShowProfile(BootScene scene)
        {
            scene.ProfileButton.DoClick();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Heroes: " + scene.DescribeProfile());
            scene.ProfileMenu.ProfileCharacterListItems[0].characterButton.DoMouseDown();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Equipment: " + scene.DescribeEquipment());
            scene.Navigation.BackButton.DoMouseDown();
            EngineLoop.Run(0.1f);
        }

        /// <summary>
        /// Out of the match: the ad bonus reaching the header; a worn item salvaged frees its slot
        /// for the next hero; the shop opened from the profile for a hero the player lacks, with its
        /// ribbons; a friend's account page with its stats rows; the mini friends panel opened by
        /// the header's friends button, and a friend in the party going offline.
        /// </summary>
        private static void ShowOutOfMatch(BootScene scene)
        {
            if (scene.DailyReward.IsVisible)
            {
                Console.WriteLine("Daily reward window open; header reagents " + scene.Header.resourceMain.Text + "; claiming");
                scene.DailyClaimButton.DoClick();
                EngineLoop.Run(1.1f);
            }
            Console.WriteLine("Header: " + scene.DescribeHeader());
            Advertisement.Ready = true;
            Advertisement.Result = ShowResult.Finished;
            scene.FreeReagentsButton.DoClick();
            scene.WatchAdDialog.AdButton.DoClick();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Ad watched to the end (reward shown: " + scene.WatchAdDialog.RewardControl.IsVisible + "); header: " + scene.DescribeHeader()
                + "; profile reagents " + string.Join(", ", ServiceManager.OutGameUserProfile.Reagents.Select(r => r.Type + " " + r.Quantity)));
            scene.WatchAdDialog.Hide();

            scene.ProfileButton.DoClick();
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == "Troll").characterButton.DoMouseDown();
            EngineLoop.Run(0.1f);
            Assets._OutGame.EquipmentSlot armor = scene.Equipment.Slots.First(s => s.ItemType == EquipmentItemType.Armor);
            BootScene.Drag(scene.FindItem("PlateArmor"), armor.Slot);
            Console.WriteLine("Plate Armor worn: " + scene.DescribeEquipment().Split(" | ")[1]);
            BootScene.Drag(scene.FindItem("PlateArmor"), scene.Equipment.SalvageRibbon);
            Console.WriteLine("Dropped on the salvage ribbon: " + scene.Describe() + "; confirming");
            scene.Dialog.Buttons[1].DoClick();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Salvaged: " + scene.DescribeEquipment().Split(" | ")[1] + "; header reagents " + scene.Header.resourceMain.Text);
            scene.Navigation.BackButton.DoMouseDown();
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == "Dryad").characterButton.DoMouseDown();
            EngineLoop.Run(0.1f);
            BootScene.Drag(scene.FindItem("ChainMail"), armor.Slot);
            Console.WriteLine("Dryad wears Chain Mail: " + scene.DescribeEquipment().Split(" | ")[1]);
            scene.Navigation.BackButton.DoMouseDown();
            EngineLoop.Run(0.1f);

            Store.Products["inventory.page"] = new StoreProduct { Id = "inventory.page", Price = "$1.99", PriceValue = 1.99m, Currency = "USD" };
            Console.WriteLine("The device's store lists inventory.page at $1.99");
            scene.ProfileMenu.ProfileCharacterListItems.First(c => c.OutGameHero.HeroDefId == "Swordsman").characterButton.DoMouseDown();
            Console.WriteLine("Swordsman (locked): " + scene.Describe() + "; going to the shop");
            scene.Popup.Buttons[1].DoClick();
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Shop: " + scene.DescribeShop());
            scene.Shop.RibbonsContainer.Controls[0].DoClick();
            Console.WriteLine("Ribbon 1 clicked: " + scene.DescribeShop());
            scene.Navigation.BackButton.DoMouseDown();
            scene.Navigation.BackButton.DoMouseDown();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Back twice: " + scene.Describe());

            scene.Friends.FriendsList.GetComponentsInChildren<FriendsActivity>().First(f => f.Username == "Ronja").ProfileButton.DoClick();
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Account page: " + scene.DescribeAccount());
            scene.Navigation.BackButton.DoMouseDown();

            Func<string> miniFriends = () => scene.DescribeFriends().Split(" | ")[2] + "; party: " + string.Join(", ", scene.MiniFriends.Party.Select(c => c.Name));
            scene.FriendsButton.DoClick();
            Console.WriteLine("Header's friends button clicked: " + miniFriends());
            scene.MiniFriends.MiniFriendsMenuContainer.Controls.Select(c => c.GetComponent<MiniFriendActivity>()).First(m => m.Username == "Ronja").MainPanel.DoClick();
            Console.WriteLine("Ronja clicked: " + miniFriends());
            ChatServer.Instance.SetPresence("Ronja", Presence.Offline);
            Console.WriteLine("Ronja goes offline: " + miniFriends());
            scene.FriendsButton.DoClick();
            Console.WriteLine("Header's friends button clicked: " + miniFriends());
            EngineLoop.Run(0.1f);
        }

        /// <summary>
        /// Friends: two players of the server invite the player, who accepts them (one is online,
        /// the other in a game), and searches and invites a third.
        /// </summary>
        private static void ShowFriends(BootScene scene)
        {
            string[] names = { "Ronja", "Tarn", "Vesna" };
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                GameServer.Instance.LoginByDeviceId(name + "-device", name);
                GameServer.Instance.Users.Last()["Profile"]["AccountLevel"] = 3 + i;
                GameServer.Instance.Users.Last()["Profile"]["AccountExperience"] = UserProfile.GetAccountLevelExpRequired(3 + i) + 120;
                GameServer.Instance.Users.Last()["Profile"]["MatchCount"] = 20 + 5 * i;
                GameServer.Instance.Users.Last()["Profile"]["OverallMatchStatistics"] = new JObject { ["TotalWins"] = 11 + i };
                ChatServer.Instance.SetPresence(name, name == "Tarn" ? Presence.Playing : Presence.Online);
                if (name != "Vesna")
                {
                    ChatServer.Instance.Subscribe(name, PlayerAccount.PlayerName);
                }
            }
            EngineLoop.Run(0.1f);
            Console.WriteLine("Friends panel: " + scene.DescribeFriends());
            foreach (BecomeFriendInvitationListItem invitation in scene.Friends.InvitationsList.GetComponentsInChildren<BecomeFriendInvitationListItem>())
            {
                Console.WriteLine("Accepting " + invitation.Username);
                invitation.AcceptButton.DoClick();
            }
            scene.Friends.SearchTextbox.Text = "Vesna";
            scene.Friends.SearchButton.DoClick();
            EngineLoop.Run(0.1f);
            FriendSearchAcceptListItem found = scene.Friends.SearchResults.GetComponentInChildren<FriendSearchAcceptListItem>();
            found.InviteButton.DoClick();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Search \"Vesna\": " + found.Username + ", level " + found.Level.Text + ", " + found.TextNotification.Text);
            Console.WriteLine("Friends panel: " + scene.DescribeFriends());
        }

        /// <summary>
        /// The main menu's play button brings in the play menu. Its quick game searches a match:
        /// the header shows the matchmaking server's status until the search is cancelled. Its
        /// custom game brings in the room lobby (where another player joins and leaves), where a
        /// champion card chooses the hero and the start button starts the match.
        /// </summary>
        private static void PlayFromTheMenu(BootScene scene)
        {
            scene.PlayButton.DoClick();
            Console.WriteLine("Play clicked; screen: " + scene.Describe());
            scene.QuickGameButton.DoClick();
            QuickGameClient.Instance.ReceiveStatus(QuickgameStatus.SEARCHING, 65);
            EngineLoop.Run(1.05f);
            Console.WriteLine("Quick game: header " + scene.Header.labelText.Text + " " + scene.Header.labelETAText.Text + "; cancelling");
            scene.Header.CancelMatchmakingButton.DoMouseDown();
            Console.WriteLine("Header: " + (scene.Header.panelPlayer.IsVisible ? scene.DescribeHeader() : "matchmaking"));
            scene.CustomGameButton.DoClick();
            Console.WriteLine("Custom game clicked; screen: " + scene.Describe());
            Console.WriteLine("Room lobby: " + scene.DescribeLobby());
            var guest = new PhotonPeer(null) { PlayerName = "Ronja" };
            guest.Connect();
            EngineLoop.Frame();
            Console.WriteLine("Ronja joins the room: " + scene.DescribeLobby());
            guest.Disconnect();
            EngineLoop.Frame();
            Console.WriteLine("Ronja leaves it: " + scene.DescribeLobby());
            Console.WriteLine("Champion cards: " + scene.DescribeLobbyCards());
            dfButton card = (dfButton)scene.RoomLobby.ChampionCards[1];
            Console.WriteLine("Choosing " + card.Text + ", clicking Start");
            card.DoClick();
            scene.RoomLobby.startButton.DoClick();
        }

        /// <summary>
        /// An offline match, started from the room lobby: the loading state loads the match scene,
        /// whose game manager puts the chosen hero and the AI's enemies from the data on the map. The
        /// local hero attacks through the input dispatcher and casts its skills with the HUD's skill
        /// buttons while the HUD shows its panel, skill bar, boosts and the battle log; when the
        /// death match ends, the summary comes and its exit button leaves it.
        /// </summary>
        private static void PlayOfflineMatch(BootScene boot)
        {
            MatchScene match = null;
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    match = MatchScene.Build();
                }
            };
            PlayFromTheMenu(boot);
            EngineLoop.Run(0.1f);
            Console.WriteLine("Game state: " + GameStateManager.Current.Type);
            var local = (Hero)PlayerManager.instance.LocalHero;
            foreach (Entity entity in EntityManager.instance.GetEntitiesOfType(EType.Hero))
            {
                var hero = (Hero)entity;
                Console.WriteLine((hero == local ? "Your hero: " : "Enemy (AI): ") + Describe(hero) + ", skills " + string.Join(", ", hero.Skills.Select(s => s.SkillName)));
            }
            BattleLogger.DisplayBattleLog = true;

            string boosts = "";
            for (int tick = 1; GameStateManager.Current.Type == GameStateType.PlayingGame; tick++)
            {
                if (local.State != EntityState.Dead)
                {
                    if (local.AttackTarget == null)
                    {
                        PlayerManager.InputDispatcher.AttackNextTarget(EType.Hero);
                    }
                    IEntityControllable target = local.AttackTarget;
                    int slot = local.Skills.FindIndex(s => s.IsReady && s.Range + s.ExplosionRange > 0f);
                    if (target != null && slot >= 0 && local.HasInRange(target, local.Skills[slot].Range + local.Skills[slot].ExplosionRange))
                    {
                        match.Skills.items[slot].iconButton.DoClick();
                        Console.WriteLine(Time("Click " + local.Skills[slot].SkillName + " on the skill bar (target " + target.EntityName + ")"));
                    }
                }
                if (tick % 20 == 0 && match.Layout.HudScore != null && !match.Layout.HudScore.IsVisible)
                {
                    HUDPlayer panel = match.Player;
                    dfControl last = match.BattleLog.ConsoleWindow.Controls[0].Controls.LastOrDefault();
                    Console.WriteLine(Time("HUD: " + panel.SelectedHero.EntityName + " level " + panel.level.Text + ", life " + panel.hpText.Text + ", mana " + panel.manaText.Text
                        + ", gold " + panel.gold.Text + ", K/D " + panel.kills.Text + "/" + panel.deaths.Text + ", clock " + match.Results.timeSpriteText.Text));
                    Console.WriteLine(Time("Battle log: " + (last == null ? "" : last.GetComponent<dfLabel>().Text)));
                    Console.WriteLine(Time("Skill bar: " + match.DescribeSkillBar()));
                }
                if (match.DescribeBoosts() != boosts)
                {
                    Console.WriteLine(Time("Boosts panel: " + ((boosts = match.DescribeBoosts()).Length > 0 ? boosts : "(none)")));
                }
                EngineLoop.Run(0.5f);
            }
            Console.WriteLine("Match over: " + (match.Layout.HudScore.victory.IsVisible ? "VICTORY" : match.Layout.HudScore.defeat.IsVisible ? "DEFEAT" : "no winner")
                + "; game state: " + GameStateManager.Current.Type + "; screen: " + boot.Describe());

            UISummary summary = boot.Summary;
            Console.WriteLine("Summary: time " + summary.timerLabel.Text + ", West " + summary.westTeamScoreLabel.Text + " - " + summary.eastTeamScoreLabel.Text + " East, winner "
                + (summary.westTeamWinnerIcon.IsVisible ? "West" : "East"));
            foreach (HUDSummaryPlayerItem row in summary.westTeam.Concat(summary.eastTeam).Where(r => r.playerName.Text.Length > 0))
            {
                Console.WriteLine("  " + (summary.westTeam.Contains(row) ? "West " : "East ") + row.playerName.Text + ": level " + row.levelLabel.Text + ", kills+assists " + row.killsLabel.Text + ", deaths " + row.deathsLabel.Text);
            }
            EngineLoop.Run(2.1f);
            summary.exitButton.DoClick();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Summary left; game state: " + GameStateManager.Current.Type + "; screen: " + boot.Describe());
        }

        /// <summary>
        /// The tutorial: the match scene loads with the tutorial map, whose steps start with the
        /// game, one after the other. The player follows the orders the HUD shows: asked to walk,
        /// he holds the joystick towards the lever, and taps it on the map once near. Each step is
        /// printed as it starts and completes.
        /// </summary>
        private static void PlayTutorial()
        {
            TutorialMap map = null;
            MatchScene match = null;
            Quest current = null;
            int completed = 0;
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    match = MatchScene.Build();
                    map = TutorialMap.Build(match);
                    foreach (Quest step in map.Steps)
                    {
                        step.onQuestStart += q => Console.WriteLine(Time("Step starts: " + (current = q).QuestType));
                        step.onQuestComplete += q => Console.WriteLine(Time("Step complete: " + q.QuestType + " (" + ++completed + "/" + map.Steps.Count + ")"));
                    }
                    EntityManager.instance.onEntityDeath += (victim, killer) =>
                        Console.WriteLine(Time(victim.EntityName + " is killed" + (killer != null ? " by " + killer.EntityName : "")));
                }
            };
            GameStateManager.GoToState(GameStateType.LoadingGame);
            EngineLoop.Frame();
            var local = (Hero)PlayerManager.instance.LocalHero;
            Joystick joystick = InputManager.Controller.Joystick;
            string shown = "";
            bool walking = false;
            for (float time = 0f; time < 60f && completed < map.Steps.Count; time += 1f / 60f)
            {
                EngineLoop.Frame();
                if (match.QuickMessage.labelMessage.Text != shown && (shown = match.QuickMessage.labelMessage.Text).Length > 0)
                {
                    Console.WriteLine(Time("HUD: " + shown));
                }
                Vector3 way = TutorialMap.Lever - local.Position;
                if (current is GotoTutQuest && current != null && way.sqrMagnitude > 4f)
                {
                    joystick.Move(new Vector2(way.x, way.z).normalized);
                    walking = true;
                }
                else if (walking)
                {
                    joystick.Release();
                    PlayerManager.InputDispatcher.MoveToPositionOnMap(TutorialMap.Lever);
                    walking = false;
                }
            }
            Console.WriteLine(Time("Tutorial done: " + Describe(local) + " at " + local.Position + "; enemies " + string.Join(", ", PlayerManager.instance.LocalPlayerEnemyTeam.Select(h => h.EntityName + " at " + h.Position))));
            EngineLoop.Run(6f);
            Console.WriteLine(Time(Describe(local)));
            GameManager.instance.QuitGame();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Match quit; game state: " + GameStateManager.Current.Type);
        }

        private static string Describe(Hero hero)
        {
            return hero.EntityName + " (" + hero.EntityTeam + ") life " + hero.Life.ToString("0") + "/" + hero.MaxLife.ToString("0")
                + (hero.State == EntityState.Dead ? " dead" : "") + ", K/D/A " + hero.Score.Kills + "/" + hero.Score.Deaths + "/" + hero.Score.Assists;
        }

        private static string Time(string line)
        {
            return "[" + GameManager.instance.GameCurrentGuiTime.ToString("00.0") + "s] " + line;
        }
    }
}
