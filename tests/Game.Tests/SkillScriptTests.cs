/*
 * Plays each hero's skills, and a few shop items, in a started match and asserts on lost life,
 * speed, position, stuns and boosts after simulated seconds. Match starts the match for the named
 * hero, clears every enemy's attack target so they stay idle, and places one enemy hero in _enemy.
 * Use sends a skill through the input dispatcher as the player would, then runs the loop. Expected
 * damage is written with Magic, which applies the resistance formula, and compared with Lost,
 * which is max life minus current life. Dispose runs after every test and fails it if the engine
 * loop caught any exception.
 */
using System;
using System.Linq;
using Assets._Client;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using ScriptableSkills;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each skill script as a hero of a match uses it through the player's input: the local hero
    /// at the west base (-10, 0, 0), an enemy hero placed near it, idle. No test may leave an
    /// exception in the engine loop.
    /// </summary>
    public class SkillScriptTests : IDisposable
    {
        /// <summary>
        /// The enemy placed by Match; most assertions read its life, speed, position and boosts.
        /// </summary>
        private Hero _enemy;

        /// <summary>
        /// True while the in-game layout's channeling bar is visible; the channeled skills below
        /// are expected to show it until they finish.
        /// </summary>
        private static bool BarShown => GUIManager.instance.GameLayout.ChannelingHUDItem.GetComponent<dfPanel>().IsVisible;

        public void Dispose()
        {
            // xUnit disposes the class after each test, so this check covers every test in the
            // file.
            Assert.Empty(EngineLoop.Exceptions);
        }

        private Hero Match(string hero, float x, float z = 0f, int enemy = 0)
        {
            Hero local = MatchTests.StartMatch(hero);
            // Clearing attack targets keeps the enemy team from fighting back, so any lost life
            // comes only from the test's own actions.
            foreach (IHeroControllable other in PlayerManager.instance.LocalPlayerEnemyTeam)
            {
                other.AttackTarget = null;
            }
            // enemy chooses which enemy hero MatchTests.Enemy places at (x, z).
            _enemy = MatchTests.Enemy(enemy, V(x, z));
            return local;
        }

        private static Vector3 V(float x, float z = 0f)
        {
            return new Vector3(x, 0f, z);
        }

        /// <summary>The skill of the slot aimed at a point (a line's end), or along a curve, then the loop runs.</summary>
        private static void Use(int slot, Vector3 at, float seconds, params Vector3[] curve)
        {
            Vector3 from = PlayerManager.instance.LocalHero.Position;
            // The target is both the aimed point and the end of the line; the start is the hero's
            // current position. Curve points are passed for skills that follow a path.
            PlayerManager.InputDispatcher.UseSkill(slot, new SkillParams { targetPosition = at, startPosition = from, endPosition = at, points = curve });
            EngineLoop.Run(seconds);
        }

        private static void UseItem(Hero hero, string item)
        {
            // Gold is topped up so the purchase does not fail for lack of money. The item is
            // bought from the first vendor found, then used at once.
            hero.Gold = 1000f;
            PlayerManager.InputDispatcher.BuyItem(new Id(item), UnityEngine.Object.FindObjectOfType<VendorEntity>().Id);
            PlayerManager.InputDispatcher.UseItem(new Id(item), 0, new SkillParams());
        }

        private static float Lost(IEntityControllable entity)
        {
            // Damage taken so far; 0 for an untouched entity.
            return entity.MaxLife - entity.Life;
        }

        /// <summary>A skill's hit after magic resistance (20 for every hero).</summary>
        private static float Magic(float dmg, float resistance = 20f)
        {
            // dmg * 100 / (100 + resistance). For example, Magic(45) = 45 * 100 / 120 = 37.5, and
            // Magic(85, 16) = 8500 / 116 ≈ 73.28.
            return dmg * 100f / (100f + resistance);
        }

        private static Hero Ally(string name, Vector3 at)
        {
            // Creates a west-team hero from the first init data entry with that name; First throws
            // if none matches.
            return EntityManager.instance.CreateHero(InitDataManager.instance.Heroes.First(h => h.entityName == name), Team.West, at);
        }

        private static MovingSpawn Yarpen(Hero owner, Vector3 at)
        {
            var go = new GameObject("Yarpen");
            // The object stays inactive while the fields are set. Unity defers the component's
            // Awake until activation, so the spawn starts up already knowing its name, team, zero
            // damage and owner.
            go.SetActive(false);
            go.transform.position = at;
            var yarpen = go.AddComponent<MovingSpawn>();
            yarpen.entityName = "Yarpen";
            yarpen.team = owner.team;
            yarpen.damage = 0f;
            yarpen.SpawnOwner = owner;
            go.SetActive(true);
            return yarpen;
        }

        [Fact]
        public void EarthquakeSendsThreeWavesThatHitHarderAndSlowFromTheSecond()
        {
            // The enemy stands 3 units east of the base.
            Match("Troll", -7f);
            Use(0, V(0), 0.1f);
            // The first wave lands within 0.1 s for Magic(45) = 37.5, and speed is still the base
            // 5.
            Assert.Equal(Magic(45f), Lost(_enemy), 2);
            Assert.Equal(5f, _enemy.MoveSpeed);
            EngineLoop.Run(1.3f);
            // After 1.3 s more, all three waves total Magic(165) = 137.5, and the later waves slow
            // the enemy to 0.34 of 5, which is 1.7.
            Assert.Equal(Magic(45f + 55f + 65f), Lost(_enemy), 2);
            Assert.Equal(5f * 0.34f, _enemy.MoveSpeed, 2);
        }

        [Fact]
        public void StoneTossHitsAndSlowsAndItsPassiveRaisesTheTrollWhereItDiedAtHalfLife()
        {
            Hero troll = Match("Troll", -6f);
            Use(1, V(-3), 0.3f);
            Assert.Equal(Magic(65f), Lost(_enemy), 2);
            // The toss hits for Magic(65) ≈ 54.17 and slows the enemy to 3.5.
            Assert.Equal(3.5f, _enemy.MoveSpeed, 2);

            // The troll is moved and then killed by an overwhelming hit. After 3.05 s it is idle
            // again at the spot where it died, with half its max life.
            troll.Position = V(-4f, 3f);
            troll.Controller.HandleHit(10000f, _enemy, null);
            EngineLoop.Run(3.05f);
            Assert.Equal(EntityState.Idle, troll.State);
            Assert.Equal(-4f, troll.Position.x);
            Assert.Equal(3f, troll.Position.z, 1);
            Assert.Equal(troll.MaxLife / 2f, troll.Life, 2);
        }

        [Fact]
        public void RuptureDashesToItsEndPushingWhomItPassesThenStunsHitsAndRaisesSixWalls()
        {
            Hero troll = Match("Troll", -6f);
            Use(2, V(-4), 0.1f);
            // The dash is channeled, so the bar shows at 0.1 s and is gone once the skill ends.
            Assert.True(BarShown);
            EngineLoop.Run(1.0f);
            Assert.Equal(-4f, troll.Position.x, 2);
            // The passed enemy is pushed ahead to between -3.5 and -2.5, then stunned and hit for
            // Magic(75) = 62.5.
            Assert.InRange(_enemy.Position.x, -3.5f, -2.5f);
            Assert.True(_enemy.IsStunned);
            Assert.Equal(Magic(75f), Lost(_enemy), 2);
            var walls = EntityManager.instance.GetEntitiesOfType(EType.Spawn);
            Assert.Equal(6, walls.Count);
            // Six spawns are raised as walls, each scaled to 2.5 on x.
            Assert.All(walls, wall => Assert.Equal(2.5f, wall.transform.localScale.x));
            Assert.False(BarShown);
        }

        [Fact]
        public void StandFirmHoldsTheStanceWhileItsPassiveDrainsManaThenEndsItAndTheHerosYarpens()
        {
            Hero dwarf = Match("Dwarf", 5f);
            // A Yarpen owned by the dwarf is placed at the base; the ending stance must also kill
            // it.
            MovingSpawn yarpen = Yarpen(dwarf, V(-9f, 1f));
            Use(1, V(0), 5f);
            Assert.Equal(1, dwarf.Stance);
            // Five seconds of stance drain between 35 and 45 mana; six seconds more end the
            // stance.
            Assert.InRange(dwarf.LostMana, 35f, 45f);
            EngineLoop.Run(6f);
            Assert.Equal(0, dwarf.Stance);
            Assert.Equal(EntityState.Dead, yarpen.State);
        }

        [Fact]
        public void SwordThrowHitsCripplesAndBaresTheArmorOfAHeroThatTheNextCloseAttackStrikesAgain()
        {
            Hero swordsman = Match("Swordsman", -8.5f);
            Use(0, V(-5), 0.1f);
            // The throw hits for Magic(70) ≈ 58.33, slows the enemy to 2.5 and bares its armor to
            // 25.
            Assert.Equal(Magic(70f), Lost(_enemy), 2);
            Assert.Equal(2.5f, _enemy.MoveSpeed, 2);
            Assert.Equal(25f, _enemy.Armor);

            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            EngineLoop.Frame();
            // The next close attack adds Magic(45) to the throw and a 55 attack cut by the lowered
            // armor: 55 * 100 / 125 = 44.
            Assert.Equal(Magic(70f + 45f) + 55f * 100f / 125f, Lost(_enemy), 2);
        }

        [Fact]
        public void TheSwordsmanStrikesBackAQuarterOfTheHitsFromClose()
        {
            Hero swordsman = Match("Swordsman", -8.5f);
            // Forty hits of 10 from the adjacent enemy. Each strike back costs Magic(55) ≈ 45.83,
            // so the loss must be a whole number of strikes. The count must fall between 4 and 16,
            // around the 10 that a quarter of 40 gives.
            for (int i = 0; i < 40; i++)
            {
                swordsman.Controller.HandleHit(10f, _enemy, null);
            }
            int strikes = (int)Math.Round(Lost(_enemy) / Magic(55f));
            Assert.Equal(strikes * Magic(55f), Lost(_enemy), 2);
            Assert.InRange(strikes, 4, 16);
        }

        [Fact]
        public void TakeNoPrisonersStrikesTheEnemyNearestThePointAndExecutesItBelowTheLimit()
        {
            Hero swordsman = Match("Swordsman", -7f);
            // A point far from any enemy gives a quick message and deals no damage.
            Use(1, V(-13f, 4f), 0.1f);
            Assert.Equal("Theres no target near selected point", GUIManager.instance.GameLayout.HUDQuickMessage.labelMessage.Text);
            Assert.Equal(0f, Lost(_enemy));
            // Setting 75% of 850 as lost life puts the enemy below the execute limit. The strike
            // adds Magic(65) ≈ 54.17, and half a second later the enemy is dead and the kill is
            // scored.
            _enemy.Controller.SetLostEntityLife(850f * 0.75f);
            Use(1, _enemy.Position, 0.6f);
            Assert.Equal(850f * 0.75f + Magic(55f + 10f), Lost(_enemy), 2);
            EngineLoop.Run(0.5f);
            Assert.Equal(EntityState.Dead, _enemy.State);
            Assert.Equal(1, swordsman.Score.Kills);
        }

        [Fact]
        public void TakeNoPrisonersCastFromOutOfRangeWalksIntoRangeAndStrikes()
        {
            // At 2.04 the enemy starts out of the skill's reach. Within 1.9 s the hero walks into
            // range and strikes, and no message is shown.
            Match("Swordsman", 2.04f);
            Use(1, _enemy.Position, 1.9f);
            Assert.Equal("", GUIManager.instance.GameLayout.HUDQuickMessage.labelMessage.Text);
            Assert.True(Lost(_enemy) > 0f);
        }

        [Fact]
        public void RaiseYourSwordsSharpensTheHeroAndSpeedsUpItsTeam()
        {
            Hero swordsman = Match("Swordsman", 5f);
            Hero ally = Ally("Dryad", V(-8f));
            Use(2, V(0), 0f);
            // Damage rises by 15 for the hero alone. Move speed becomes 6.25 for the hero and a
            // west ally, but not for the enemy.
            Assert.Equal(55f + 15f, swordsman.Damage);
            Assert.Equal(6.25f, swordsman.MoveSpeed);
            Assert.Equal(6.25f, ally.MoveSpeed);
            Assert.Equal(5f, _enemy.MoveSpeed);
            // One effect object is attached under the hero's renderer. After 5.1 s the damage is
            // back to 55.
            Assert.Equal(1, swordsman.MainRendererComponent.otherImportant[0].transform.childCount);
            EngineLoop.Run(5.1f);
            Assert.Equal(55f, swordsman.Damage);
        }

        [Fact]
        public void WorldBreakHoldsTheHeroOnTheNearestEnemyAndSlowsTheOthersForItsWorkTime()
        {
            Hero swordsman = Match("Swordsman", -7f);
            Hero far = MatchTests.Enemy(1, V(0));
            // World break locks the hero onto the nearest enemy, blocks clicks, disarms the hero
            // and aims the camera at the target. The far enemy moves at 0.67 of 5.
            Use(3, V(0), 0.2f);
            Assert.Same(_enemy, swordsman.AttackTarget);
            Assert.True(swordsman.Stance == 1 && ClickableObject.BlockAllClicks && swordsman.HasBoost(BoostType.Disarm));
            Assert.Equal(5f * 0.67f, far.MoveSpeed, 2);
            Assert.Equal(_enemy.Position, CameraController.instance.Target);
            // Clicking the far enemy while clicks are blocked leaves the target unchanged;
            // everything returns to normal within 4 s.
            PlayerManager.InputDispatcher.AttackOrFollow(far);
            Assert.Same(_enemy, swordsman.AttackTarget);

            EngineLoop.Run(4f);
            Assert.Equal(0, swordsman.Stance);
            Assert.False(ClickableObject.BlockAllClicks);
            Assert.Equal(5f, far.MoveSpeed);
        }

        [Fact]
        public void WorldBreakLeavesTheAlliesSpeed()
        {
            Match("Swordsman", -7f);
            Hero ally = Ally("Dryad", V(-8f, 2f));
            Use(3, V(0), 0.2f);
            // The slow falls only on enemies; an ally two units off keeps speed 5.
            Assert.Equal(5f, ally.MoveSpeed);
        }

        [Fact]
        public void DaggerOfThornsStopsAtTheFirstEnemyAndTheDryadSightSharpensAttacksFromAfar()
        {
            Hero dryad = Match("Dryad", -4f);
            // The dagger stops at the first enemy in its line, so the one behind at -2 is
            // untouched. The front enemy takes Magic(82.5) = 68.75.
            Hero behind = MatchTests.Enemy(1, V(-2));
            EngineLoop.Run(1f);
            Use(0, V(0), 0.6f);
            Assert.Equal(Magic(82.5f), Lost(_enemy), 2);
            Assert.Equal(0f, Lost(behind));

            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            EngineLoop.Frame();
            // A ranged attack after the dagger raises the dryad's damage to 46.
            Assert.Equal(46f, dryad.Damage, 2);
        }

        [Fact]
        public void PathOfThornsGrowsThornsThatRootAndHitAnEnemyOnce()
        {
            Match("Dryad", -6f);
            // The two curve points grow two untargetable thorns. They hit once for Magic(49.5) =
            // 41.25 and root the enemy. The snare ends within 1.2 s with no second hit.
            Use(1, V(0), 0.3f, V(-6f, 0.5f), V(-6f, -0.5f));
            var thorns = EntityManager.instance.GetEntitiesOfType(EType.Spawn);
            Assert.Equal(2, thorns.Count);
            Assert.All(thorns, thorn => Assert.False(thorn.IsTargetable));
            Assert.Equal(Magic(49.5f), Lost(_enemy), 2);
            Assert.True(_enemy.HasBoost(BoostType.Snare));
            EngineLoop.Run(1.2f);
            Assert.False(_enemy.HasBoost(BoostType.Snare));
            Assert.Equal(Magic(49.5f), Lost(_enemy), 2);
        }

        [Fact]
        public void ImpalingArrowIsChanneledThenHitsPushesAndStuns()
        {
            Match("Dryad", -6f);
            Use(2, V(0), 0.1f);
            Assert.True(BarShown);
            // Nothing lands while the arrow is channeled; 1.15 s later it hits for Magic(99) =
            // 82.5, pushes the enemy to -3 and stuns it.
            Assert.Equal(0f, Lost(_enemy));
            EngineLoop.Run(1.15f);
            Assert.Equal(Magic(99f), Lost(_enemy), 2);
            Assert.Equal(-3f, _enemy.Position.x, 2);
            Assert.True(_enemy.IsStunned);
            Assert.False(BarShown);
        }

        [Fact]
        public void EyeOfTheStormHitsAndSlowsThenHitsAndStunsTheCentreAndKillsRaiseAbilityPower()
        {
            Hero dryad = Match("Dryad", -6f);
            Hero side = MatchTests.Enemy(1, V(-6f, 2f));
            Use(3, V(-6), 0.1f);
            // The first hit slows to 3.75. After a second the centre enemy has taken both hits,
            // Magic(115.5) = 96.25, while the side enemy took only the first, Magic(66) = 55, and
            // only the centre is stunned.
            Assert.Equal(3.75f, _enemy.MoveSpeed, 2);
            EngineLoop.Run(1f);
            Assert.Equal(Magic(66f + 49.5f), Lost(_enemy), 2);
            Assert.Equal(Magic(66f), Lost(side), 2);
            Assert.True(_enemy.IsStunned && !side.IsStunned);

            // The side enemy's death, credited to the dryad, raises ability power to 15.
            side.Controller.HandleHit(10000f, dryad, null);
            EngineLoop.Run(5f);
            Assert.Equal(15f, dryad.AbilityPower);
        }

        [Fact]
        public void ReflectionInIceHitsAroundTheNearestEnemyLeavesAReflectionAndTheMagesDeathLeavesAMist()
        {
            Hero mage = Match("IceMage", -6f);
            // Reflections live on the slot 0 skill script, which is cast so they can be read.
            var ice = (ReflectionInIce)mage.GetSkill(0).ScriptableSkill;
            // Aimed just beside the enemy, the hit lands around the nearest enemy, leaves one
            // reflection at -6 and lowers its speed by 1.25.
            Use(0, V(-6f, 0.5f), 0.6f);
            Assert.Equal(V(-6), ice.Reflections.Single().position);
            Assert.Equal(Magic(72f + 8.5f), Lost(_enemy), 2);
            Assert.Equal(5f - 1.25f, _enemy.MoveSpeed, 2);

            mage.Position = V(-5);
            // Killing the mage one unit from the enemy leaves a mist. The mist hits again for
            // Magic(8.5) and adds a MistSlow boost of -0.5.
            mage.Controller.HandleHit(10000f, _enemy, null);
            EngineLoop.Frame();
            Assert.Equal(Magic(72f + 8.5f + 8.5f), Lost(_enemy), 2);
            Assert.Equal(-0.5f, _enemy.GetBoost("MistSlow").val);
        }

        [Fact]
        public void HailstormHitsAndSlowsThenJumpsToAReflectionAndBlastsItWeaker()
        {
            Hero mage = Match("IceMage", -6f);
            var ice = (ReflectionInIce)mage.GetSkill(0).ScriptableSkill;
            // A reflection is made by hand at -2. The hailstorm hits for 72, then its jump blasts
            // the reflection at 0.8 strength: Magic(72 + 57.6) = 108. The reflection is used up.
            ice.CreateReflection(V(-2), _enemy);
            Use(1, V(-6), 0.4f);
            Assert.Equal(Magic(72f + 72f * 0.8f), Lost(_enemy), 2);
            Assert.Equal(3.5f, _enemy.MoveSpeed, 2);
            Assert.Empty(ice.Reflections);
        }

        [Fact]
        public void MirrorsEdgeHitsStunsAndPullsTheEnemiesAroundLeavingReflections()
        {
            Hero mage = Match("IceMage", -6.5f);
            Use(2, V(0), 0.15f);
            // The enemy 2 units away is pulled to -8.5 and stunned, and a reflection is left at
            // its starting point.
            Assert.Equal(-8.5f, _enemy.Position.x, 2);
            Assert.True(_enemy.IsStunned);
            Assert.Equal(V(-6.5f), ((ReflectionInIce)mage.GetSkill(0).ScriptableSkill).Reflections.Single().position);
            Assert.Equal(Magic(60f + 8.5f), Lost(_enemy), 2);
        }

        [Fact]
        public void ThePuzzleHoldsAllItCatchesThenHitsTheEnemiesAndHealsTheAllies()
        {
            Match("IceMage", -6f);
            Hero ally = Ally("Dryad", V(-6f, 1f));
            // The ally first loses 300 life. After the puzzle it has gained 0.2 * 600 = 120, while
            // the enemy took Magic(72) = 60.
            ally.Controller.HandleHit(300f, _enemy, null);
            float life = ally.Life;
            Use(3, V(-6f, 0.5f), 0.1f);
            // During the hold, both the caught enemy and the caught ally are untargetable, and the
            // enemy is stunned.
            Assert.True(_enemy.IsStunned && !_enemy.IsTargetable && !ally.IsTargetable);
            EngineLoop.Run(3.5f);
            Assert.Equal(Magic(72f), Lost(_enemy), 2);
            Assert.Equal(life + 0.2f * 600f, ally.Life, 2);
            Assert.True(_enemy.IsTargetable && !_enemy.IsStunned);
        }

        [Fact]
        public void FlightOfRavenLordPullsAndHitsAndMarksAndAnAttackTurnsTheMarkIntoARaven()
        {
            Match("RavenWitch", -5f);
            Use(0, V(-4), 0.3f);
            // The enemy at -5 is pulled to -7 and hit for Magic(74.75) ≈ 62.29. The attack that
            // follows turns the skull mark into a life regen of -1% of 850.
            Assert.Equal(-7f, _enemy.Position.x, 2);
            Assert.Equal(Magic(65f * 1.15f), Lost(_enemy), 2);
            Assert.NotNull(_enemy.GetBoost("Skull mark"));

            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            EngineLoop.Frame();
            Assert.Null(_enemy.GetBoost("Skull mark"));
            Assert.Equal(-0.01f * 850f, _enemy.BoostSum(BoostType.LifeRegen));
        }

        [Fact]
        public void WeddingRingShakesEachSecondAndTheRavenInItLeavesAVaporThatResetsTheRing()
        {
            Hero raven = Match("RavenWitch", -6f);
            Use(1, V(-6f, 3f), 1.05f);
            // One shake lands within 1.05 s for Magic(34.5) = 28.75 and slows to 4.
            Assert.Equal(Magic(34.5f), Lost(_enemy), 2);
            Assert.Equal(4f, _enemy.MoveSpeed, 2);
            // The raven pulls the enemy into the ring. By 2.6 s there are three shakes in all,
            // plus the raven's 74.75 and the vapor's 46 before resistance, and the ring's cooldown
            // is reset to 0.
            Use(0, V(-6), 2.6f);
            Assert.Equal(-6f, _enemy.Position.x);
            Assert.Equal(Magic(3 * 34.5f + 74.75f + 46f), Lost(_enemy), 2);
            Assert.Equal(0f, raven.GetSkill(1).CooldownLeft);
        }

        [Fact]
        public void WeddingRingsDamageTalentRaisesItsShakes()
        {
            Hero raven = Match("RavenWitch", -6f);
            // Customization values take effect on PostInitialize. A first entry of 0.5 raises each
            // shake by half: Magic(51.75) = 43.125.
            raven.GetSkill(1).customization = new[] { 0.5f };
            raven.GetSkill(1).PostInitialize();
            Use(1, V(-6f, 3f), 1.05f);
            Assert.Equal(Magic(34.5f * 1.5f), Lost(_enemy), 2);
        }

        [Fact]
        public void GoldenCageRootsTheWitchThenCagesHitsAndBindsEnemiesAndEachSwipeHitsAgain()
        {
            Hero raven = Match("RavenWitch", -6f);
            Use(2, V(-6), 1.05f);
            // While caging, the witch is rooted and silenced, clicks are blocked and the bar
            // shows; the first hit is Magic(46) ≈ 38.33.
            Assert.True(raven.HasBoost(BoostType.Snare) && raven.IsSilenced && ClickableObject.BlockAllClicks && BarShown);
            Assert.Equal(Magic(46f), Lost(_enemy), 2);
            _enemy.Position = V(0);
            // The enemy is moved to 0, and the mouse steers the cage. After one frame the enemy is
            // held just west of -3, and moving the mouse across adds a swipe hit of Magic(17.25) =
            // 14.375.
            Input.mousePosition = new Vector3(100f, 100f, 0f);
            EngineLoop.Frame();
            Assert.InRange(_enemy.Position.x, -3.1f, -3f);
            EngineLoop.Run(0.35f);
            Input.mousePosition = new Vector3(500f, 100f, 0f);
            EngineLoop.Run(0.3f);
            Assert.Equal(Magic(46f + 17.25f), Lost(_enemy), 2);

            EngineLoop.Run(3f);
            // Three seconds on, silence, click blocking and the bar are gone and the camera is
            // enabled again.
            Assert.False(raven.IsSilenced || ClickableObject.BlockAllClicks || BarShown);
            Assert.True(CameraController.instance.enabled);
        }

        [Fact]
        public void GoldenCageHoldsAnEnemyWalkingOutForTheWholeCage()
        {
            Match("RavenWitch", -6f);
            Use(2, V(-6), 1.05f);
            // Ordering the enemy to walk east does not take it out of the cage during 2.5 s.
            _enemy.MoveTargetPosition = V(10);
            EngineLoop.Run(2.5f);
            Assert.InRange(_enemy.Position.x, -3.1f, -2.9f);
        }

        [Fact]
        public void GoldenCageOfAWitchDeadWithinItsFirstSecondSpawnsNoCage()
        {
            Hero raven = Match("RavenWitch", -6f);
            Use(2, V(-6), 0.1f);
            // Killing the witch 0.1 s in, inside the cage's first second, spawns no cage and deals
            // no damage. The camera and bar are restored.
            raven.Controller.HandleHit(10000f, _enemy, null);
            EngineLoop.Run(1f);
            Assert.Equal(0f, Lost(_enemy));
            Assert.True(CameraController.instance.enabled && !BarShown);
        }

        [Fact]
        public void GoldenCagesWorkTimeTalentRootsAndSilencesTheWitchForTheLongerChannel()
        {
            Hero raven = Match("RavenWitch", -6f);
            // A second customization entry of 2 lengthens the channel. The witch is still rooted
            // and silenced at 5 s, and all has ended by 6.1 s.
            raven.GetSkill(2).customization = new[] { 0f, 2f };
            raven.GetSkill(2).PostInitialize();
            Use(2, V(-6), 5f);
            Assert.True(raven.HasBoost(BoostType.Snare) && raven.IsSilenced && BarShown);
            EngineLoop.Run(1.1f);
            Assert.False(raven.HasBoost(BoostType.Snare) || raven.IsSilenced || BarShown);
        }

        [Fact]
        public void OmniTurnsTheAttackToTheNearestOtherEnemy()
        {
            Hero raven = Match("RavenWitch", -6f);
            Hero far = MatchTests.Enemy(1, V(-3));
            Use(3, V(0), 0f);
            // Used with no attack underway, the target stays the nearest enemy; used again 2.1 s
            // later, the attack moves to the other enemy at -3.
            Assert.Same(_enemy, raven.AttackTarget);
            Use(3, V(0), 2.1f);
            Assert.Same(far, raven.AttackTarget);
        }

        [Fact]
        public void SlashHitsTheAttackTargetWithTheHerosDamage()
        {
            Match("Dwarf", -4f);
            // Slash needs an attack target. It adds 30 to the hero's 50 damage: Magic(80) ≈ 66.67.
            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            Use(2, V(0), 0f);
            Assert.Equal(Magic(30f + 50f), Lost(_enemy), 2);
        }

        [Fact]
        public void ChargeSendsTheYarpensAtAHeroThatTheyRootUntilTheDwarfsNextAttackStrikesIt()
        {
            Hero dwarf = Match("Dwarf", -5f, 1f);
            MovingSpawn yarpen = Yarpen(dwarf, V(-9f, 1f));
            // The charge sends the Yarpen at the enemy. The Yarpen roots the enemy and takes it as
            // its attack target, and the dwarf's speed becomes 5.6.
            Use(0, V(-3f, 1f), 0.4f);
            Assert.True(_enemy.HasBoost(BoostType.Snare));
            Assert.Equal(5.6f, dwarf.MoveSpeed, 2);
            Assert.Same(_enemy, yarpen.AttackTarget);

            // The dwarf's next attack ends the root. The enemy's loss is Magic(60) = 50 plus a 50
            // attack at 100/130, about 38.46.
            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            EngineLoop.Run(0.8f);
            Assert.False(_enemy.HasBoost(BoostType.Snare));
            Assert.Equal(Magic(60f) + 50f * 100f / 130f, Lost(_enemy), 2);
        }

        [Fact]
        public void EntityShiftHidesTheHeroWhileItHitsEachEnemyInTurnAndHitsMarkTheirDefences()
        {
            Hero shifter = Match("Shifter", -6f);
            Hero other = MatchTests.Enemy(1, V(-6f, 2f));
            Use(0, V(-6f, 1f), 0.1f);
            // During the shift the hero is world-banned and nothing has landed yet. One second
            // later each enemy has taken Magic(110) ≈ 91.67 and the hero is back.
            Assert.True(shifter.IsWorldBaned);
            Assert.Equal(0f, Lost(_enemy) + Lost(other));
            EngineLoop.Run(1f);
            Assert.Equal(Magic(60f + 50f), Lost(_enemy), 2);
            Assert.Equal(Magic(60f + 50f), Lost(other), 2);
            Assert.False(shifter.IsWorldBaned);

            // Slot 6 marks the enemy, lowering armor to 24 and magic resistance to 16.
            Use(6, V(-6), 0.3f);
            Assert.Equal(24f, _enemy.Armor, 2);
            Assert.Equal(16f, _enemy.MagicResistance, 2);
        }

        [Fact]
        public void AfterImageHitsTheMarkedEnemyHeroesAndItsCloneKeepsHitting()
        {
            Match("Shifter", -7f);
            Hero other = MatchTests.Enemy(1, V(-7f, 3f));
            Use(6, V(-7), 0.3f);
            Use(1, V(0), 2.1f);
            Assert.Equal(0f, Lost(other));
            // The marked enemy's resistance is 16, so Magic(85, 16) ≈ 73.28 plus two clone hits of
            // Magic(16.5, 16) ≈ 14.22 each. The unmarked hero takes nothing.
            Assert.Equal(Magic(50f + 35f, 16f) + 2 * Magic(50f * 0.33f, 16f), Lost(_enemy), 2);
        }

        [Fact]
        public void GreenPotionsHealTheirDrinkerAndTheRefreshingOneRegenerates()
        {
            Hero troll = Match("Troll", 5f);
            // The troll loses 600 life first. The healing potion restores 30% of 850, and the
            // refreshing potion raises the total to 45% plus regen of 3.75% of 850 life and 300
            // mana.
            troll.Controller.HandleHit(600f, _enemy, null);
            float life = troll.Life;
            UseItem(troll, "GreenHealingPotion");
            Assert.Equal(life + 0.3f * 850f, troll.Life, 2);
            UseItem(troll, "GreenRefreshingPotion");
            Assert.Equal(life + 0.45f * 850f, troll.Life, 2);
            Assert.Equal(850f * 0.0375f, troll.BoostSum(BoostType.LifeRegen), 2);
            Assert.Equal(300f * 0.0375f, troll.BoostSum(BoostType.ManaRegen), 2);
        }

        [Fact]
        public void AMiniGreenHealingPotionHealsHalf()
        {
            Hero troll = Match("Troll", 5f);
            // Setting the PotionFlask statistic of the shared skill data to Mini halves the heal
            // to 15% of 850.
            InitDataManager.instance.GetSkillByName("GreenHealingPotion").statistics.First(s => s.type == SkillDescriptionStatisticType.PotionFlask).value = "Mini";
            troll.Controller.HandleHit(600f, _enemy, null);
            float life = troll.Life;
            UseItem(troll, "GreenHealingPotion");
            Assert.Equal(life + 0.15f * 850f, troll.Life, 2);
        }

        [Fact]
        public void BlackthornNCoffeeRaisesAbilityPowerAndSpeedForEightSeconds()
        {
            Hero dryad = Match("Dryad", 5f);
            // The drink raises ability power to 12 and speed to 5.75; after 8.1 s ability power is
            // back to 10.
            UseItem(dryad, "BlackthornNCoffe");
            Assert.Equal(12f, dryad.AbilityPower, 2);
            Assert.Equal(5.75f, dryad.MoveSpeed, 2);
            EngineLoop.Run(8.1f);
            Assert.Equal(10f, dryad.AbilityPower, 2);
        }

        [Fact]
        public void DualColorTabbacoRaisesAttackAndAttacksHealByTheirHit()
        {
            // The enemy with index 1 is placed; the troll is hurt first so it can heal. Its
            // attack, raised to 62.5, takes 62.5 / 1.2 ≈ 52.08 off the enemy.
            Hero troll = Match("Troll", -8f, 0f, 1);
            troll.Controller.HandleHit(260f, _enemy, null);
            UseItem(troll, "DualColorTabbaco");
            Assert.Equal(62.5f, troll.Damage);
            PlayerManager.InputDispatcher.AttackOrFollow(_enemy);
            EngineLoop.Frame();
            Assert.Equal(62.5f / 1.2f, Lost(_enemy), 2);
            Assert.Equal(200f - 62.5f / 1.2f, Lost(troll), 2);
        }

        [Fact]
        public void BuffItemsAreUsedUpAndChangeNothing()
        {
            Hero shifter = Match("Shifter", 5f);
            // Slot 5 holds the BladeOil script. Each buff item is used up from the first item slot
            // and leaves armor at 20 and damage at 50.
            Assert.IsType<BladeOil>(shifter.GetSkill(5).ScriptableSkill);
            foreach (string item in new[] { "ArmorReinforcment", "TrinketCharm" })
            {
                UseItem(shifter, item);
                Assert.Null(shifter.Items[0]);
                Assert.Equal(new[] { 20f, 50f }, new[] { shifter.Armor, shifter.Damage });
            }
        }
    }
}
