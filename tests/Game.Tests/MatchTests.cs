/*
 * Plays whole matches through the engine loop and the input dispatcher, checking movement,
 * targeting, skills, shop purchases, logging and the round trip from login to the main menu.
 * StartMatch and Enemy are shared helpers that QuestTests also uses. StartMatch resets the loop,
 * builds an offline match scene and runs one frame so the scene starts. It then switches the enemy
 * AI off, so enemies stay where Enemy puts them. Each test calls StartMatch first, so changing its
 * order of steps changes every match test.
 */
using System;
using System.IO;
using System.Linq;
using Assets._Client;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets.game;
using Example;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>The match scene as the loading state has it loaded, the AI off; returns the local hero.</summary>
        internal static Hero StartMatch(string localHero = "Troll")
        {
            EngineLoop.Reset();
            NetworkManager.isOfflineMode = true;
            new GameObject("InitDataManager").AddComponent<InitDataManager>();
            MatchScene.Build(localHero);
            // The frame lets the scene's components start; only after it are the enemy team and
            // their controllers read.
            EngineLoop.Frame();
            // With the AI left on, enemies would walk away from the positions the tests set, and
            // the distance-based asserts here and in QuestTests would drift.
            foreach (IHeroControllable enemy in PlayerManager.instance.LocalPlayerEnemyTeam)
            {
                ((HeroMasterController)enemy.Controller).heroAI.IsHeroControlledByAI = false;
            }
            return (Hero)PlayerManager.instance.LocalHero;
        }

        /// <summary>An enemy hero put at position.</summary>
        internal static Hero Enemy(int index, Vector3 position)
        {
            var enemy = (Hero)PlayerManager.instance.LocalPlayerEnemyTeam.ElementAt(index);
            // Setting the move target to the same point stops the enemy from walking back to its
            // old target. UpdateQTree(true) refreshes the spatial index so target searches find it
            // at the new spot.
            enemy.Position = enemy.MoveTargetPosition = position;
            enemy.UpdateQTree(true);
            return enemy;
        }

        [Fact]
        public void AfterLoginAnOfflineMatchIsPlayedAgainstTheAiAndQuitToTheMainMenu()
        {
            EngineLoop.Reset();
            GameServer.Reset();
            NetworkManager.isOfflineMode = false;
            BootScene scene = BootScene.Build();
            // The boot flow loads the level named "Game", and this handler builds the match scene
            // when that load is reported.
            EngineLoop.LevelLoaded += level =>
            {
                if (level == "Game")
                {
                    MatchScene.Build();
                }
            };
            EngineLoop.Run(0.1f);
            // The 0.2 s run lets the login finish before the loading state is entered.
            scene.Login.buttonOK.DoClick();
            EngineLoop.Run(0.2f);
            GameStateManager.GoToState(GameStateType.LoadingGame);
            EngineLoop.Run(0.1f);

            Assert.Equal(GameStateType.PlayingGame, GameStateManager.Current.Type);
            var local = (Hero)PlayerManager.instance.LocalHero;
            Assert.Equal("Troll", local.EntityName);
            Assert.Equal(Team.West, local.EntityTeam);
            Assert.Equal(850f, local.Life);
            Assert.Equal(new[] { "Swordsman", "Dryad" }, PlayerManager.instance.LocalPlayerEnemyTeam.Select(h => h.EntityName));
            Assert.Equal(new[] { "Earthquake", "StoneToss", "Rupture", "StandFirm" }, local.Skills.Select(s => s.SkillName));

            // Twenty seconds with the AI on while the local hero stands idle: the hero has either
            // taken damage or died.
            EngineLoop.Run(20f);
            Assert.True(local.Score.Deaths > 0 || local.Life < local.MaxLife);
            // The GUI clock counts from the start of play, so after the 20 s run it reads 20 plus
            // at most a couple of frames.
            Assert.InRange(GameManager.instance.GameCurrentGuiTime, 20f, 20.2f);

            GameManager.instance.QuitGame();
            EngineLoop.Frame();
            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            // Quitting must destroy every hero, not only switch the state back to the menu.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Hero>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MoveJoystickAndTeleportCommandsMoveTheHero()
        {
            Hero hero = StartMatch();
            // The hero starts at the west base (-10, 0, 0), so this is a 5-unit walk that ends
            // within 1.5 s.
            PlayerManager.InputDispatcher.MoveToPositionOnMap(new Vector3(-10f, 0f, 5f));
            EngineLoop.Run(1.5f);
            Assert.Equal(new Vector3(-10f, 0f, 5f), hero.Position);

            // Held right for 1 s from x = -10, the hero ends near x = -5, about 5 units a second.
            // After release, the position must not change at all.
            PlayerManager.InputDispatcher.MoveJoystick(new Vector2(1f, 0f), true);
            EngineLoop.Run(1f);
            Assert.InRange(hero.Position.x, -5.1f, -4.9f);
            PlayerManager.InputDispatcher.MoveJoystick(new Vector2(1f, 0f), false);
            Vector3 released = hero.Position;
            EngineLoop.Run(0.5f);
            Assert.Equal(released, hero.Position);

            PlayerManager.InputDispatcher.Teleport();
            Assert.Equal(MatchScene.WestBase, hero.Position);
        }

        [Fact]
        public void AttackCommandsPickTheTargetThatTheHeroThenHits()
        {
            Hero hero = StartMatch();
            // The near enemy is 4 units from the hero at (-10, 0, 0); the other is 7 units away
            // toward -z.
            Hero near = Enemy(0, new Vector3(-6f, 0f, 0f));
            Hero behind = Enemy(1, new Vector3(-10f, 0f, -7f));

            // Without a direction the nearest enemy is picked. With 180 degrees the pick switches
            // to the enemy toward -z.
            PlayerManager.InputDispatcher.AttackNextTarget(EType.Hero);
            Assert.Same(near, hero.AttackTarget);
            PlayerManager.InputDispatcher.AttackNextTargetInDirection(EType.Hero, 180f);
            Assert.Same(behind, hero.AttackTarget);

            PlayerManager.InputDispatcher.AttackOrFollow(near);
            EngineLoop.Run(2f);
            Assert.Equal(EntityState.Attack, hero.State);
            // Two hits in 2 s, each 50 scaled by 100/120 ≈ 41.67, take about 83.33 life. The value
            // is checked to two decimals.
            Assert.Equal(near.MaxLife - 2 * 50f * 100f / 120f, near.Life, 2);
        }

        [Fact]
        public void SkillCommandsCastQueueAndLevelTheHerosSkills()
        {
            Hero hero = StartMatch();
            Hero enemy = Enemy(0, new Vector3(-7f, 0f, 0f));
            Skill earthquake = hero.GetSkill(0);

            PlayerManager.InputDispatcher.UseSkill(0, new SkillParams());
            EngineLoop.Run(0.1f);
            // Right after the cast the cooldown is 10 s, compared at zero decimals.
            Assert.Equal(10f, earthquake.CooldownLeft, 0);
            Assert.True(enemy.Life < enemy.MaxLife);

            // Cast again while it cools down, it would wait in the queue; cleared, it is not cast.
            PlayerManager.InputDispatcher.UseSkill(0, new SkillParams());
            PlayerManager.InputDispatcher.ClearSkillQueue();
            // The 10.5 s run outlasts the 10 s cooldown. A cooldown of 0 at the end shows the
            // cleared cast never ran and restarted it.
            EngineLoop.Run(10.5f);
            Assert.Equal(0f, earthquake.CooldownLeft);

            // One point: levelling skill 1 spends it (level 1 → 2). The second request finds no
            // point, so skill 2 stays at level 1.
            hero.SkillPoints = 1;
            PlayerManager.InputDispatcher.IncreaseSkillLvl(1);
            PlayerManager.InputDispatcher.IncreaseSkillLvl(2);
            Assert.Equal(2, hero.GetSkill(1).Level);
            Assert.Equal(1, hero.GetSkill(2).Level);
            Assert.Equal(0, hero.SkillPoints);
        }

        [Fact]
        public void ItemsAreBoughtAtAVendorAndUsedUpFromTheirSlot()
        {
            Hero hero = StartMatch();
            Hero enemy = Enemy(0, new Vector3(-7f, 0f, 0f));
            int vendor = UnityEngine.Object.FindObjectOfType<VendorEntity>().Id;
            var potion = new Id("GreenHealingPotion");
            hero.Gold = 60f;

            // The first request names an enemy, not a vendor, and buys nothing. The second costs
            // 50 of the 60 gold. The third fails on the 10 left, so slot 1 stays empty.
            PlayerManager.InputDispatcher.BuyItem(potion, enemy.Id);
            PlayerManager.InputDispatcher.BuyItem(potion, vendor);
            PlayerManager.InputDispatcher.BuyItem(potion, vendor);
            Assert.Equal(new[] { "GreenHealingPotion", null }, hero.Items.Take(2));
            Assert.Equal(10f, hero.Gold);

            // The hit leaves room below MaxLife, so the potion's heal of 0.3 × MaxLife can be
            // measured in full.
            hero.Controller.HandleHit(520f, enemy, null);
            float life = hero.Life;
            PlayerManager.InputDispatcher.UseItem(potion, 0, new SkillParams());
            Assert.Equal(life + 0.3f * hero.MaxLife, hero.Life, 2);
            Assert.Null(hero.Items[0]);
        }

        [Fact]
        public void ACommandForAnUnknownEntityIsLoggedAndDoesNothing()
        {
            StartMatch();
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // Console output goes into the StringWriter. The finally block restores the console,
            // so a throw cannot leave later tests writing into it.
            Console.SetOut(log);
            try
            {
                // No entity has id 999. The command is logged and dropped without throwing, which
                // the empty exception list confirms.
                new InputDispatcher(999).Teleport();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[HeroCommandExecutor]No entity 999", log.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
