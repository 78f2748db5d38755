/*
 * Runs the tutorial and map quest scripts in small matches started by MatchTests.StartMatch. Each
 * quest's fields are set before it wakes, and the engine loop is stepped to check timing,
 * messages, input locks, the camera, restricted areas, power-ups and respawn waves. Start starts a
 * quest and runs one frame, so its first-frame effects can be checked right away. Dispose runs
 * after every test and fails it if the engine loop caught any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Daikon.gui;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Layout;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Network.Codes;
using Assets._Network.Photon;
using Assets.game;
using Assets.gui;
using Assets.maps;
using Assets.utils;
using Example;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map scripts in a small match: the local hero at the west base (-10, 0, 0), the enemies
    /// idle. No test may leave an exception in the engine loop.
    /// </summary>
    public class QuestTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a fresh instance for each test and disposes it afterwards, so this check
        /// covers every test.
        /// </summary>
        public void Dispose()
        {
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// The HUD quick message, which many quests write to.
        /// </summary>
        private static string Message => UIGameLayout.instance.HUDQuickMessage.labelMessage.Text;
        /// <summary>
        /// Quests lock input by disabling InputManager, so this reads whether input is locked.
        /// </summary>
        private static bool InputOn => InputManager.instance.enabled;

        /// <summary>A scene object with its component's fields set before it wakes.</summary>
        private static T New<T>(Vector3 position, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            // The position is set while inactive, so the component wakes already in place.
            go.transform.position = position;
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        private static Transform Point(Vector3 position)
        {
            var go = new GameObject("Point");
            go.transform.position = position;
            return go.transform;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // A tolerance of 0.2 lets movement that stops near its target pass.
            Assert.True((expected - actual).magnitude < 0.2f, expected + " expected, not " + actual);
        }

        private static T Start<T>(Action<T> setup = null) where T : Quest
        {
            // StartupQuest comes after the fields are set and the object is active; the frame then
            // lets the quest act.
            T quest = New(Vector3.zero, setup);
            quest.StartupQuest();
            EngineLoop.Frame();
            return quest;
        }

        private static Hero Ally(Vector3 position) =>
            EntityManager.instance.CreateHero(InitDataManager.instance.Heroes.First(h => h.entityName == "Dwarf"), Team.West, position);

        /// <summary>
        /// A rectangle from minX to maxX in x and from -4 to 4 in z, built from four points. It
        /// starts disabled so it only acts once a quest or test enables it.
        /// </summary>
        private static RestrictedArea Area(float minX, float maxX) => New<RestrictedArea>(Vector3.zero, a =>
        {
            a.enabled = false;
            a.areaPoints = new[] { new Vector3(minX, 0f, -4f), new Vector3(maxX, 0f, -4f), new Vector3(maxX, 0f, 4f), new Vector3(minX, 0f, 4f) }
                .Select(p => Point(p)).ToList();
            a.areaWallMat = a.areaCeilMat = new Material(Shader.Find("Area"));
        });

        [Fact]
        public void TheMapsQuestsStartWithTheGameEachAfterItsRequiredQuestsAndItsStartTime()
        {
            EngineLoop.Reset();
            NetworkManager.isOfflineMode = true;
            new GameObject("InitDataManager").AddComponent<InitDataManager>();
            MatchScene.Build();
            // The story runs 1.5 s. The init step needs it done and then waits another 1 s.
            var story = New<ShowStoryTutQuest>(Vector3.zero, q => q.lookAtTime = 1.5f);
            var init = New<InitTutQuest>(Vector3.zero, q => { q.requiredQuests = new Quest[] { story }; q.startTime = 1f; });
            float storyDone = 0f, initStarted = 0f;
            story.onQuestComplete += q => storyDone = Time.time;
            init.onQuestStart += q => initStarted = Time.time;

            // At 2.4 s the init step has not started: the story ended near 1.5 s, so the start
            // falls near 2.5 s.
            EngineLoop.Run(2.4f);
            Assert.InRange(storyDone, 1.5f, 1.6f);
            Assert.Equal(0f, initStarted);
            // By 2.7 s it has started about 1 s after the story and, with nothing to wait for,
            // completed.
            EngineLoop.Run(0.3f);
            Assert.InRange(initStarted - storyDone, 1f, 1.05f);
            Assert.True(init.IsQuestCompleted);
        }

        [Fact]
        public void TheFirstStepClearsTheHerosLifeRegeneration()
        {
            Hero hero = MatchTests.StartMatch();
            // Base regeneration 5 plus a boost. LostLife still at 100 after the step and 2 s shows
            // both were cleared.
            hero.lifeRegen = 5f;
            hero.Controller.HandleEntityBoost(new EntityBoost(3f, true, BoostType.LifeRegen, 100f, hero, null));
            hero.LostLife = 100f;
            InitTutQuest quest = Start<InitTutQuest>();
            EngineLoop.Run(2f);
            Assert.Equal(100f, hero.LostLife);
            Assert.True(quest.IsQuestCompleted);
        }

        [Fact]
        public void TheWalkStepShowsThePathAndEndsWhenTheHeroReachesTheTargetWithItsAlliesSentAlong()
        {
            Hero hero = MatchTests.StartMatch();
            Hero ally = Ally(new Vector3(-10f, 0f, 2f));
            RestrictedArea area = Area(-14f, 0f);
            Transform target = Point(new Vector3(-4f, 0f, 0f));
            var quest = Start<GotoWithAlliesTutQuest>(q => { q.target = target; q.pathViewerPrefab = New<PathViewer>(Vector3.zero); q.restricedArea = area; q.message = "Walk"; q.alliesCount = 2; });

            PathViewer viewer = UnityEngine.Object.FindObjectsOfType<PathViewer>().Last();
            // The path runs from the hero at the west base to the target.
            Near(new Vector3(-10f, 0f, 0f), viewer.Path[0]);
            Assert.Equal(target.position, viewer.Path[1]);
            Assert.True(area.enabled);
            Assert.Equal("Walk", Message);
            // The ally is sent to the same target as soon as the step starts.
            Assert.Equal(target.position, ally.MoveTargetPosition);
            // Three seconds cover the 6 units to the target. The step then ends, the viewer is
            // removed and the area switched off.
            EngineLoop.Run(3f);
            Assert.True(quest.IsQuestCompleted);
            Assert.Equal(target.position, hero.Position);
            // A destroyed object compares equal to null, so this checks the viewer was destroyed.
            Assert.True(viewer == null);
            Assert.False(area.enabled);
        }

        [Fact]
        public void TheAlliesDamageIsZeroedButNotTheLocalHeros()
        {
            Hero hero = MatchTests.StartMatch();
            Hero ally = Ally(new Vector3(-10f, 0f, 2f));
            float damage = hero.Damage;
            // Start runs one frame, after which the ally's damage is already 0 and the local
            // hero's is unchanged.
            Start<DecraseAlliesDmgTutQuest>();
            Assert.Equal(0f, ally.Damage);
            Assert.Equal(damage, hero.Damage);
        }

        [Fact]
        public void TheHudWalkthroughPulsesEachNamedElementWithInputOffThenStartsTheNextStep()
        {
            MatchTests.StartMatch();
            HUDElement skills = New<HUDElement>(Vector3.zero, e => e.name = "HUDSkills");
            // The selection names "Skills", and the walkthrough pulses the element named
            // "HUDSkills".
            var quest = New<InterfaceBasicsTutQuest>(Vector3.zero, q => q.selections = new[] { new GUITutorialSelection { hudElementName = "Skills", text = "Your skills", selectionTime = 0.5f } });
            InitTutQuest next = New<InitTutQuest>(Vector3.zero, q => q.requiredQuests = new Quest[] { quest });
            quest.StartupQuest();
            next.StartupQuest();

            // After 1.05 s the selection's text is shown with input off.
            EngineLoop.Run(1.05f);
            Assert.False(InputOn);
            Assert.Equal("Your skills", Message);
            var scales = new List<float>();
            // Records each change of the x scale, starting from 1. Over 150 frames there are 20
            // changes, all between 1 and 1.5: a pulse.
            for (int i = 0; i < 150; i++)
            {
                EngineLoop.Frame();
                if (skills.transform.localScale.x != scales.LastOrDefault(1f))
                {
                    scales.Add(skills.transform.localScale.x);
                }
            }
            Assert.Equal(20, scales.Count);
            Assert.Equal(new[] { 1f, 1.5f }, scales.Distinct().OrderBy(x => x));
            // The next step waits until the walkthrough is complete.
            Assert.False(next.IsQuestCompleted);
            // Another 0.6 s ends the selection: input back on, scale reset to one, and the next
            // step started and completed.
            EngineLoop.Run(0.6f);
            Assert.True(InputOn);
            Assert.Equal(Vector3.one, skills.transform.localScale);
            Assert.True(next.IsQuestCompleted);
        }

        [Fact]
        public void AnEnemysSkillKillsTheHeroOnceAsScripted()
        {
            Hero hero = MatchTests.StartMatch();
            Hero swordsman = MatchTests.Enemy(0, new Vector3(-4f, 0f, 0f));
            // The second enemy is moved far away so only the swordsman's skill can reach the hero.
            MatchTests.Enemy(1, new Vector3(30f, 0f, 0f));
            Start<KillPlayerBySkillTutQuest>(q => q.skillId = 0);
            EngineLoop.Run(2f);
            Assert.Equal(EntityState.Dead, hero.State);
            Assert.Equal(1, swordsman.Score.Kills);
            Assert.Equal(1, hero.Score.Deaths);

            // After a respawn, a reset cooldown and a cast by hand at the hero, deaths stay at 1:
            // the script kills only once.
            hero.Controller.Respawn(new Vector3(-8f, 0f, 0f));
            swordsman.GetSkill(0).ResetCooldown();
            swordsman.UseSkill(swordsman.GetSkill(0), new Assets._Controller.Dispatcher.SkillParams { targetEntity = hero, startPosition = swordsman.Position, endPosition = hero.Position }, true);
            EngineLoop.Run(2f);
            Assert.Equal(1, hero.Score.Deaths);
        }

        [Fact]
        public void TheLeverStepLocksInputUntilTheLocalTeamCapturesTheLever()
        {
            Hero hero = MatchTests.StartMatch();
            ConquestPoint lever = New<ConquestPoint>(new Vector3(-8f, 0f, 0f));
            // The lever is 2 units from the hero at (-10, 0, 0) and needs 2 s to capture.
            var quest = Start<LeverTutQuest>(q => { q.lever = lever; q.leverCaptureTime = 2f; q.message = "Capture"; });
            Assert.False(InputOn);
            Assert.True(CameraController.instance.freeCamera);
            Assert.Equal(lever.Position, CameraController.instance.Target);
            Assert.Equal("Capture", Message);

            // At 1.5 s the capture is not done; by 2.1 s West holds the lever and input and camera
            // are back.
            EngineLoop.Run(1.5f);
            Assert.False(quest.IsQuestCompleted);
            EngineLoop.Run(0.6f);
            Assert.Equal(Team.West, lever.LastCaptureTeam);
            Assert.True(quest.IsQuestCompleted);
            Assert.True(InputOn);
            Assert.False(CameraController.instance.freeCamera);
        }

        [Fact]
        public void TheEnemiesAreShownInALineThenTheCameraGoesBackToTheHero()
        {
            Hero hero = MatchTests.StartMatch();
            Transform place = Point(new Vector3(0f, 0f, 5f));
            // Targets are cleared and rotations reset so the line is laid out from a known facing.
            foreach (IHeroControllable enemy in PlayerManager.instance.LocalPlayerEnemyTeam)
            {
                enemy.AttackTarget = null;
                enemy.Trans.rotation = Quaternion.identity;
            }
            var quest = Start<LookAtEnemyHeroTutQuest>(q => { q.lookAtTime = 1f; q.teleportTo = place; q.countOfEnemies = 2; q.message = "Enemies"; });
            IHeroControllable[] enemies = PlayerManager.instance.LocalPlayerEnemyTeam.ToArray();
            // The first enemy stands at teleportTo and the next one 1 unit further along z. The
            // camera follows the last enemy placed.
            Assert.Equal(place.position, enemies[0].Position);
            Assert.Equal(new Vector3(0f, 0f, 6f), enemies[1].Position);
            Assert.True(CameraController.instance.freeCamera);
            Assert.Equal(enemies[1].Position, CameraController.instance.Target);
            Assert.Equal("Enemies", Message);

            // After lookAtTime (1 s) the free camera ends and goes back to the hero.
            EngineLoop.Run(1.1f);
            Assert.True(quest.IsQuestCompleted);
            Assert.False(CameraController.instance.freeCamera);
            Assert.Equal(hero.Position, CameraController.instance.Target);
        }

        [Fact]
        public void TheStoryIsShownWithInputOffThenInputComesBack()
        {
            Hero hero = MatchTests.StartMatch();
            var quest = Start<ShowStoryTutQuest>(q => { q.lookAtTime = 2f; q.storyText = "Once upon a time"; });
            Assert.False(InputOn);
            // The camera stays on the hero. The story text shows within 1.1 s, and input returns
            // by 2.1 s, after lookAtTime of 2 s.
            Assert.Equal(hero.Position, CameraController.instance.Target);
            EngineLoop.Run(1.1f);
            Assert.Equal("Once upon a time", Message);
            EngineLoop.Run(1f);
            Assert.True(InputOn);
            Assert.True(quest.IsQuestCompleted);
        }

        [Fact]
        public void AHeroLeavingTheRestrictedAreaIsSentBackWithTheMessageAndInputAndJoystickLocked()
        {
            Hero hero = MatchTests.StartMatch();
            // The area spans x -14 to -6, so the hero at x = -10 starts inside.
            RestrictedArea area = Area(-14f, -6f);
            area.enabled = true;
            // Push right until the area's check locks input, for at most 200 frames.
            InputManager.Controller.Joystick.Move(new Vector2(1f, 0f));
            for (int i = 0; i < 200 && InputOn; i++)
            {
                EngineLoop.Frame();
            }
            Assert.False(InputOn);
            Assert.False(InputManager.Controller.Joystick.IsEnabled);
            Assert.Equal(area.message, Message);
            // Joystick input while locked is ignored.
            InputManager.Controller.Joystick.Move(new Vector2(1f, 0f));
            // At 1.9 s input is still locked but the hero is back inside; 0.2 s later input and
            // joystick work again.
            EngineLoop.Run(1.9f);
            Assert.False(InputOn);
            Assert.True(MathSupport.IsInPoly(area.areaPoints.Select(p => new Vector2(p.position.x, p.position.z)).ToArray(), new Vector2(hero.Position.x, hero.Position.z)));
            EngineLoop.Run(0.2f);
            Assert.True(InputOn);
            Assert.True(InputManager.Controller.Joystick.IsEnabled);
        }

        [Fact]
        public void AHeroHeldOutsideTheRestrictedAreaIsLockedOnceSoTheMessageEndsWithTheLock()
        {
            Hero hero = MatchTests.StartMatch();
            Area(-14f, -6f).enabled = true;
            // Outside from the first check at 0.5 s until 1 s.
            for (int i = 0; i < 60; i++)
            {
                // Set every frame so the hero stays outside across several checks.
                hero.Position = new Vector3(-5f, 0f, 0f);
                EngineLoop.Frame();
            }
            Assert.False(InputOn);
            // After 1.6 s more, the single lock has ended and the message was cleared with it.
            // Staying outside did not lock the hero again.
            EngineLoop.Run(1.6f);
            Assert.True(InputOn);
            Assert.Equal("", Message);
        }

        private static EntityActivator[] Activators(int count) =>
            Enumerable.Range(0, count).Select(i => New<EntityActivator>(new Vector3(-20f, 0f, 30f + 3 * i), a => a.name = "PowerUp" + i)).ToArray();

        private static PowerUpsQuest PowerUps(EntityActivator[] activators, List<Transform> places) =>
            New<PowerUpsQuest>(Vector3.zero, q => { q.activatorsToRandomEnable = activators; q.activatorPlaces = places; q.activatorPlacesAddtitional = new Transform[0]; q.spawnInterval = 5f; });

        [Fact]
        public void TheMasterPutsPowerUpsAtFreePlacesEachIntervalAndAHeroTakesOne()
        {
            Hero hero = MatchTests.StartMatch();
            EntityActivator[] activators = Activators(3);
            List<Transform> places = Enumerable.Range(0, 3).Select(i => Point(new Vector3(5f * i, 0f, 20f))).ToList();
            PowerUpsQuest quest = PowerUps(activators, places);
            quest.StartupQuest();
            // None is active at 0.5 s. By 1.1 s two are placed, and the one at index
            // ActivatorChange is active.
            EngineLoop.Run(0.5f);
            Assert.All(activators, a => Assert.False(a.Active));
            EngineLoop.Run(0.6f);
            Assert.Equal(2, activators.Count(a => a.Active));
            Assert.True(activators[quest.ActivatorChange].Active);
            // After another 5 s the third is placed. Sorting by x compares the set of positions
            // with the places, whichever activator took which place.
            EngineLoop.Run(5f);
            Assert.Equal(places.Select(p => p.position).OrderBy(p => p.x), activators.Select(a => a.Position).OrderBy(p => p.x));

            // Stepping onto place 1 takes that power-up: one fewer is active and the hero has a
            // move-speed boost.
            hero.Position = hero.MoveTargetPosition = places[1].position;
            EngineLoop.Frame();
            Assert.Equal(2, activators.Count(a => a.Active));
            Assert.True(hero.HasBoost(BoostType.MSpeed));
            hero.Position = hero.MoveTargetPosition = hero.SpawnPoint;
            // The next interval puts the taken power-up back, so three are active again.
            EngineLoop.Run(5f);
            Assert.Equal(3, activators.Count(a => a.Active));
        }

        [Fact]
        public void AClientShowsThePowerUpTheMasterPutsOnTheMap()
        {
            EngineLoop.Reset();
            NetworkManager.isOfflineMode = false;
            // The master peer connects first, so the NetworkManager created after it joins as a
            // client.
            var master = new PhotonGame();
            master.loadBalancingPeer.Connect();
            try
            {
                new GameObject("NetworkManager").AddComponent<NetworkManager>();
                EntityActivator[] activators = Activators(2);
                // With no places, the client has nowhere to put a power-up of its own; only the
                // master's events can show one.
                PowerUpsQuest quest = PowerUps(activators, new List<Transform>());
                EngineLoop.Frame();
                quest.StartupQuest();
                EngineLoop.Run(0.1f);
                Assert.False(NetworkManager.IsGameMaster);
                Assert.All(activators, a => Assert.False(a.Active));

                var place = new Vector3(4f, 0f, 4f);
                var table = new Hashtable { { EntityProperty.Active, true }, { EntityProperty.Position, place } };
                // The entities event activates activator 1 at (4, 0, 4); the bundle event sets
                // ActivatorChange to 1.
                master.loadBalancingPeer.OpRaiseEvent(NetworkManager.EntitiesEventCode, new Hashtable { { NetworkManager.TimeKey, 0 }, { NetworkManager.EntitiesKey, new Hashtable { { activators[1].Id, table } } } });
                master.loadBalancingPeer.OpRaiseEvent(BundleManager.BundleEventCode, new object[] { BundleType.Tutorial_PowerUp.ToString(), BundleProperty.ActivatorChange, 1 });
                EngineLoop.Frame();
                Assert.True(activators[1].Active);
                // QuadTreePosition is the new position's x and z, so the spatial index follows the
                // update.
                Assert.Equal(new Vector2(4f, 4f), activators[1].QuadTreePosition);
                Assert.Equal(1, quest.ActivatorChange);
                Assert.False(activators[0].Active);
            }
            finally
            {
                // Disconnects and restores offline mode even when an assert fails, so later tests
                // start offline.
                master.loadBalancingPeer.Disconnect();
                NetworkManager.isOfflineMode = true;
            }
        }

        [Fact]
        public void EachRespawnWaveBringsTheDeadHeroesBackAndTheTimeLeftIsPublished()
        {
            // Not the Troll, whose passive raises it where it died.
            Hero hero = MatchTests.StartMatch("IceMage");
            Hero enemy = MatchTests.Enemy(0, new Vector3(-8f, 0f, 0f));
            var published = new List<float>();
            // A respawn wave every 8 s.
            var quest = Start<SynchroRespawnQuest>(q => q.globalRespawnInterval = 8f);
            quest.onRespawnTimeLeftChange += published.Add;
            EngineLoop.Run(0.2f);
            // A hit far above the hero's life kills it at 0.2 s.
            hero.Controller.HandleHit(100000f, enemy, null);
            // Past the hero's own RespawnInterval (5 s), before the wave at 8 s.
            EngineLoop.Run(6f);
            Assert.Equal(EntityState.Dead, hero.State);
            // Time left plus the current GUI time gives the wave's moment, about 8 s.
            Assert.InRange(SynchroRespawnQuest.instance.GlobalRespawnTimeLeft + GameManager.instance.GameCurrentGuiTime, 7.85f, 8.15f);
            Assert.True(UIGameLayout.instance.HudRespawn.IsVisible);

            // At 8.3 s the wave has passed: the hero is alive near its spawn point.
            EngineLoop.Run(2.1f);
            Assert.NotEqual(EntityState.Dead, hero.State);
            Near(hero.SpawnPoint, hero.Position);
            // The countdown was published all the way down to 0.
            Assert.Contains(0f, published);
        }
    }
}
