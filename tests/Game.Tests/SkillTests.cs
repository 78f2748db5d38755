/*
 * Exercises skill creation, networked skill runs, one-time skills, hits, boosts, the channeling
 * bar and formula evaluation against a running match. Each test starts its own match through
 * MatchTests, then drives time with EngineLoop.Frame or EngineLoop.Run so that timed effects,
 * respawns and expiries actually elapse before the asserts.
 */
using System;
using System.Linq;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkillTests
    {
        [Fact]
        public void CreateSkillMakesASkillOfItsDataForAHeroAndRefusesAnUnknownName()
        {
            Hero hero = MatchTests.StartMatch();
            Skill skill = SkillManager.CreateSkill("EyeOfTheStorm", hero);

            Assert.Equal(Skill.TargetType.Pos, skill.TargetingType);
            Assert.Equal(3f, skill.ExplosionRange);
            Assert.IsType<ScriptableSkills.EyeOfTheStorm>(skill.ScriptableSkill);
            // A created skill is registered under its GlobalId, which is the key RunSkill later
            // uses to find it.
            Assert.Same(skill, SkillManager.instance.GetSkill(skill.GlobalId));

            // Counting Skill objects before and after the refused name shows a failed creation
            // leaves no stray Skill behind once a frame has passed.
            int skills = UnityEngine.Object.FindObjectsOfType<Skill>().Length;
            Assert.Null(SkillManager.CreateSkill("NoSuchSkill", hero));
            EngineLoop.Frame();
            Assert.Equal(skills, UnityEngine.Object.FindObjectsOfType<Skill>().Length);
        }

        [Fact]
        public void RunSkillActivatesANetworkedSkillByIdForEachTargetType()
        {
            Hero dryad = MatchTests.StartMatch("Dryad");
            Hero troll = MatchTests.Enemy(0, new Vector3(-7f, 0f, 0f));
            SkillManager skills = SkillManager.instance;

            // Troll's first skill is run with no position or entity target, yet it still damages
            // the dryad standing in front of it.
            skills.RunSkill(new SkillRunData { skillGlobalId = troll.GetSkill(0).GlobalId });
            Assert.True(dryad.Life < dryad.MaxLife);

            skills.RunSkill(new SkillRunData { skillGlobalId = dryad.GetSkill(3).GlobalId, positionData = new[] { troll.Position } });
            Assert.True(troll.Life < troll.MaxLife);
            // The skill at the troll's position both damages it and cuts its speed to 75 percent
            // of base, compared to two decimals.
            Assert.Equal(troll.MoveSpeedBaseValue * 0.75f, troll.MoveSpeed, 2);

            float life = troll.Life;
            // Two positions give this skill a start and an end point; its damage arrives only
            // after time passes, so life is unchanged until the 0.3 second run.
            skills.RunSkill(new SkillRunData { skillGlobalId = dryad.GetSkill(0).GlobalId, positionData = new[] { dryad.Position, troll.Position + Vector3.right } });
            Assert.Equal(life, troll.Life);
            EngineLoop.Run(0.3f);
            Assert.True(troll.Life < life);

            skills.RunSkill(new SkillRunData { skillGlobalId = dryad.GetSkill(1).GlobalId, positionData = new[] { new Vector3(-10f, 0f, 6f), new Vector3(-9f, 0f, 6f) } });
            // Both thorns spawned from the two positions must be owned by the dryad, and the first
            // one's own skill is then run against the troll.
            var thorns = EntityManager.instance.GetEntitiesOfType(EType.Spawn).Cast<AttackingSpawn>().ToList();
            Assert.Equal(2, thorns.Count);
            Assert.All(thorns, thorn => Assert.Same(dryad, thorn.SpawnOwner));

            life = troll.Life;
            skills.RunSkill(new SkillRunData { skillGlobalId = thorns[0].Skill.GlobalId, entityTarget = troll });
            Assert.True(troll.HasBoost(BoostType.Snare));
            Assert.True(troll.Life < life);

            life = troll.Life;
            // An id that matches no skill must be ignored: no damage and no exception recorded by
            // the engine loop.
            skills.RunSkill(new SkillRunData { skillGlobalId = 999 });
            Assert.Equal(life, troll.Life);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AOneTimeSkillIsOutOfTheIdTableAndGoneAfterFiveSeconds()
        {
            Hero hero = MatchTests.StartMatch();
            Skill potion = SkillManager.instance.CreateOneTimeSkill("GreenHealingPotion", hero, 2);

            Assert.Equal(2, potion.Level);
            // A one-time skill is kept out of the id table, so RunSkill can never reach it.
            Assert.Null(SkillManager.instance.GetSkill(potion.GlobalId));
            EngineLoop.Run(4.9f);
            // The comparison uses Unity's overloaded equality, under which a destroyed object
            // equals null; a plain reference check would not see the destruction, so this brackets
            // removal between 4.9 and 5.1 seconds.
            Assert.True(potion != null);
            EngineLoop.Run(0.2f);
            Assert.True(potion == null);
        }

        [Fact]
        public void HitsAreMitigatedByArmorOrResistanceAndKillAtZeroLife()
        {
            Hero hero = MatchTests.StartMatch();
            Hero enemy = MatchTests.Enemy(0, new Vector3(-7f, 0f, 0f));

            // The expected life values depend on the enemy's armor, and then on the 80 magic
            // resist boost once a skill is the hit's source, so a change to either mitigation
            // shifts these exact numbers.
            enemy.Controller.HandleHit(120f, hero, null);
            Assert.Equal(600f, enemy.Life, 2);
            enemy.Controller.HandleEntityBoost(new EntityBoost(80f, true, BoostType.MagicResist, 5f, enemy, null));
            enemy.Controller.HandleHit(100f, hero, hero.GetSkill(0));
            Assert.Equal(550f, enemy.Life, 2);

            IEntityControllable died = null;
            enemy.onDeath += victim => died = victim;
            // An overkill hit must clamp life at zero rather than go negative, fire onDeath with
            // the victim, and credit one kill and one death.
            enemy.Controller.HandleHit(10000f, hero, null);
            Assert.Equal(0f, enemy.Life);
            Assert.Equal(EntityState.Dead, enemy.State);
            Assert.Same(enemy, died);
            Assert.False(enemy.IsTargetable);
            Assert.Equal(1, hero.Score.Kills);
            Assert.Equal(1, enemy.Score.Deaths);

            // Running just past RespawnInterval brings the enemy back idle at full life on its
            // spawn point.
            EngineLoop.Run(enemy.RespawnInterval + 0.1f);
            Assert.Equal(EntityState.Idle, enemy.State);
            Assert.Equal(enemy.MaxLife, enemy.Life);
            Assert.Equal(enemy.SpawnPoint, enemy.Position);
        }

        [Fact]
        public void BoostsLastTheirTimeAndStackAsTheyAreHanded()
        {
            Hero hero = MatchTests.StartMatch();
            Vector3 start = hero.Position;
            hero.Controller.HandleEntityBoost(new EntityBoost(1f, false, BoostType.Stunned, 1f, null, null));
            // The move order is given while stunned; the hero stays put during the stun and has
            // moved once it ends at about one second.
            PlayerManager.InputDispatcher.MoveToPositionOnMap(start + Vector3.forward * 10f);
            EngineLoop.Run(0.5f);
            Assert.True(hero.IsStunned);
            Assert.Equal(start, hero.Position);
            EngineLoop.Run(0.6f);
            Assert.False(hero.IsStunned);
            Assert.NotEqual(start, hero.Position);

            var slow = new EntityBoost(-1f, false, BoostType.MSpeed, 5f, null, null);
            hero.Controller.HandleEntityBoost(slow);
            // The same boost object is handed twice with different values, and both slows add up,
            // leaving a move speed of 3.
            slow.val = -2f;
            hero.Controller.HandleEntityBoost(slow);
            Assert.Equal(3f, hero.MoveSpeed);
            var mark = new EntityBoost(-1f, false, BoostType.MSpeed, 5f, null, null, "mark", 7, 2);
            // Three handings of the named boost lower speed only from 3 to 1, and removing it once
            // undoes all of its stacks.
            for (int i = 0; i < 3; i++)
            {
                hero.Controller.HandleEntityBoost(mark);
            }
            Assert.Equal(1f, hero.MoveSpeed);
            hero.Controller.HandleRemoveEntityBoost(mark);
            Assert.Equal(3f, hero.MoveSpeed);
            // After the five second duration every remaining slow expires and speed returns to its
            // base value.
            EngineLoop.Run(5f);
            Assert.Equal(hero.MoveSpeedBaseValue, hero.MoveSpeed);
        }

        [Fact]
        public void TheChannelingBarShowsItsProgressUntilDoneOrStopped()
        {
            Hero hero = MatchTests.StartMatch();
            ChannelingHUDItem bar = GUIManager.instance.GameLayout.ChannelingHUDItem;
            dfPanel panel = bar.GetComponent<dfPanel>();
            Assert.False(panel.IsVisible);

            bar.StartChanneling(2f, hero.GetSkill(0));
            Assert.True(panel.IsVisible);
            Assert.Equal("2", bar.TimeLabel.Text);
            Assert.Same(hero.GetSkill(0).Icon, bar.SkillTextureSprite.Texture);
            EngineLoop.Run(1.05f);
            // At 1.05 of 2 seconds the bar shows about half progress and the label counts the
            // remaining whole second.
            Assert.InRange(bar.ProgressBar.Value, 0.5f, 0.55f);
            Assert.Equal("1", bar.TimeLabel.Text);

            bar.StopChanneling();
            EngineLoop.Run(0.1f);
            Assert.False(panel.IsVisible);
            Assert.Equal(0f, bar.ProgressBar.Value);

            // A channel that runs to its end hides the bar and resets progress just as an explicit
            // stop does.
            bar.StartChanneling(1f, hero.GetSkill(1));
            EngineLoop.Run(1.1f);
            Assert.False(panel.IsVisible);
            Assert.Equal(0f, bar.ProgressBar.Value);
        }

        [Fact]
        public void FormulasOfTheDataAreEvaluatedAtALevel()
        {
            MatchTests.StartMatch();
            AbilityCalculator.AbilityInterpreter interpreter = SkillManager.Interpreter;

            // With lvl 3 the formula gives 40 + 15 * 2 = 70; with lvl 2 the second gives -(1 +
            // 0.5) / 2 * 2 = -1.5, so unary minus and left-to-right division are checked.
            Assert.Equal(70f, interpreter.Evaluate("40 + 15 * (lvl - 1)", 3));
            Assert.Equal(-1.5f, interpreter.Evaluate("-(1 + 0.25 * lvl) / 2 * 2", 2));
            // An unknown name in a formula is refused with a FormatException rather than being
            // treated as zero.
            Assert.Throws<FormatException>(() => interpreter.Evaluate("40 + power", 1));
        }
    }
}
