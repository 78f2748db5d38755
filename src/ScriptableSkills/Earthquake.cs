/*
 * Casts a three-wave shockwave around the hero. Activate computes the damage once, resets the wave
 * count and calls EmitWaves, which hits enemies in a circle and reschedules itself on the skill's
 * timer until three waves have run. Each later wave reaches 0.5 further, deals 10 more damage and
 * slows movers harder, reusing one shared slow boost whose value is rewritten for each target. The
 * chain stops early, force-exploding the last bullet, if the hero is stunned, banned, forced to
 * move or dead.
 */
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._EntityLogic.ScriptableValues;
using Assets._Controllable._EntityPreferences;
using Assets;

namespace ScriptableSkills
{
    public class Earthquake : ScriptableSkill
    {
        private float dmg;
        private string dmgStr;

        private int waveCounter;

        private EntityBoost slow;

        AudioEvent audioEvent;

        private float customDmg;
        private float customRadius;
        private float customSlowTime;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);

            slow = new EntityBoost(0f, false, BoostType.MSpeed, 1f, hero, skillParent);

        }

        public override void PostInitialize()
        {
            // Customization values act as offsets: adding 1 makes a zero offset a neutral
            // multiplier for damage and radius, while the slow time is added as extra seconds.
            customDmg = CustomizationValue(0) + 1;
            customRadius = CustomizationValue(1) + 1;
            customSlowTime = CustomizationValue(2);

            slow.activeTime += customSlowTime;

            skillParent.ExplosionRange *= customRadius;
        }

        public override bool Activate()
        {
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg) * customDmg;
            waveCounter = 0;
            EmitWaves();
            audioEvent = skillParent.GetAudioEvent(SkillAudioEventCode.TrollEarthquke);
            AudioManager.instance.PlaySpecialEvent(hero, audioEvent, hero.Trans, skillParent.WorkTime);
            return true;
        }

        private void EmitWaves()
        {
            // This check runs at the start of every scheduled wave, so interrupting the hero
            // cancels the waves still to come.
            if (waveCounter >= 3 || hero.IsStunned || hero.IsWorldBaned || hero.IsForcedToMove || hero.State == EntityState.Dead)
            {
                if (lastBullet != null && !lastBullet.IsExploded)
                {
                    lastBullet.ForceExplode();
                }
                return;
            }

            waveCounter++;
            var range = skillParent.ExplosionRange + 0.5f * (waveCounter - 1);
            var ents = QTree.QuadTreeFinder.FindCircle(hero.QuadTreePosition, range);
            foreach (var e in ents)
            {
                if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam) continue;
                e.Controller.HandleHit(dmg + 10f * (waveCounter - 1), hero, skillParent);
                if (e.IsMover && waveCounter > 1)
                {
                    var enemy = (Mover)e;
                    // Wave 2 removes 33% and wave 3 removes 66% of base move speed; a base speed
                    // of 300 gives -99, then -198.
                    slow.val = -enemy.MoveSpeedBaseValue * (waveCounter == 2 ? 0.33f : 0.66f);
                    enemy.Controller.HandleEntityBoost(slow);
                }
            }

            if (waveCounter < 3)
                skillParent.RunFunAfterTime(EmitWaves, 0.65f);
        }

        public override void OnBulletExplode(UnityEngine.Vector3 pos)
        {
            base.OnBulletExplode(pos);  
        }
        
    }
}
