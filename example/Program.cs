using System;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets.game;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: builds the boot scene, runs the frame loop through the login with the name
    /// given as the first argument (or the suggested one), and prints what the player sees (the
    /// main menu's header), the profile's hero grid and a hero's equipment page; then plays an
    /// offline match and comes back to the main menu.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Language: " + scene.Language.LanguageCode + " (available: " + string.Join(", ", scene.Language.availableLanguages) + ")");
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Suggested name: " + scene.Login.textFieldUsernameMobile.Text);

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
            ShowProfile(scene);
            PlayOfflineMatch();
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
        /// An offline match: the loading state loads the match scene, whose game manager puts the
        /// local hero and the AI's enemies from the data on the map. The local hero attacks and
        /// casts its skills through the input dispatcher for some seconds, then quits the match.
        /// </summary>
        private static void PlayOfflineMatch()
        {
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    MatchScene.Build();
                }
            };
            GameStateManager.GoToState(GameStateType.LoadingGame);
            EngineLoop.Run(0.1f);
            Console.WriteLine("Game state: " + GameStateManager.Current.Type);
            var local = (Hero)PlayerManager.instance.LocalHero;
            foreach (Entity entity in EntityManager.instance.GetEntitiesOfType(EType.Hero))
            {
                var hero = (Hero)entity;
                Console.WriteLine((hero == local ? "Your hero: " : "Enemy (AI): ") + Describe(hero) + ", skills " + string.Join(", ", hero.Skills.Select(s => s.SkillName)));
                hero.Controller.onHandleHit += (damage, attacker, skill) =>
                {
                    if (skill != null)
                    {
                        Console.WriteLine(Time(attacker.EntityName + "'s " + skill.SkillName + " hits " + hero.EntityName + " for " + damage.ToString("0") + " (life " + hero.Life.ToString("0") + ")"));
                    }
                };
            }
            EntityManager.instance.onEntityDeath += (victim, killer) =>
                Console.WriteLine(Time(victim.EntityName + " is killed" + (killer != null ? " by " + killer.EntityName : "")));

            for (int tick = 1; tick <= 60; tick++)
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
                        Console.WriteLine(Time("You cast " + local.Skills[slot].SkillName + " at " + target.EntityName));
                        PlayerManager.InputDispatcher.UseSkill(slot, new SkillParams { targetEntity = target, targetPosition = target.Position, startPosition = local.Position, endPosition = target.Position });
                    }
                }
                EngineLoop.Run(0.5f);
                if (tick % 10 == 0)
                {
                    Console.WriteLine(Time(string.Join("; ", EntityManager.instance.GetEntitiesOfType(EType.Hero).Select(h => Describe((Hero)h)))));
                }
            }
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
