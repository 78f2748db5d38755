/*
 * Combines a slowing, damaging projectile with a passive self-respawn. Activate only computes
 * damage and slow factor; OnBulletHit applies them to each enemy mover the bullet touches, sharing
 * one speed boost whose value is rewritten for each target. Initialize subscribes to the hero's
 * state changes, hits and heals. On death the position is saved and, unless the respawn is on
 * cooldown, Respawn is scheduled three seconds later. Respawn revives the hero where it died and
 * starts a 60-second cooldown, which the hit and heal handlers read to set manual respawning.
 */
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._EntityLogic.ScriptableValues;
using Assets._Controllable._EntityPreferences;
using Assets._Common;
using Assets._Manager;
using Assets._Server.Data;
using Assets.game;
using Assets;

namespace ScriptableSkills
{
    public class StoneToss : ScriptableSkill
    {
        
        private string dmgStr;
        private string slowStr;

        private EntityBoost enemySpeedB;

        private UnityEngine.Vector3 positionBeforeDeath;

        private float dmg;
        private float slowFactor;

        /// <summary>
        /// Holds the Time.time when the next death-place respawn becomes allowed; 0 means it is
        /// allowed from the start.
        /// </summary>
        private float nextAllowedRespawnInDeathplace = 0f;

        private float customDmg;
        private float customSlowTime;
        private float customSlow;
        private enum UsedBullets
        {
            SkillBullet = 0,
            Fist = 1,
            Rock = 2
        }

        private enum UsedFX
        {
            DustRing
        }
        
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            slowStr = GetScriptableVal(SkillDescriptionStatisticType.Slow);

            
            enemySpeedB = new EntityBoost(0f, false, BoostType.MSpeed, 5f, hero, skillParent);

            hero.LocalEntity.onStateChanged += OnStateChange;
            hero.Controller.onHandleHit += OnHandleHit;
            hero.Controller.onHandleSupport += OnHandleSupport;


        }

        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1;
            customSlow = CustomizationValue(1);
            customSlowTime = CustomizationValue(2);

            enemySpeedB.activeTime += customSlowTime;
            
        }

        public override bool Activate(UnityEngine.Vector3 beg, UnityEngine.Vector3 end)
        {
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            // Slow customization is added to the base factor: 0.25 + 0.05 on base speed 300 gives
            // a boost value of -90.
            slowFactor = CalcStr(slowStr) + customSlow;

            return true;
        }

        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);

            if (!target.IsTargetable || !target.IsMover || target.EntityTeam == hero.EntityTeam)
                return;

            var enemy = (IMoverControllable)target;
            enemySpeedB.val = -slowFactor * enemy.MoveSpeedBaseValue;
            enemy.Controller.HandleEntityBoost(enemySpeedB);
            enemy.Controller.HandleHit(dmg, hero, skillParent);
        }


        private void OnStateChange(EntityState before, EntityState after, IEntityControllable entity)
        {
            // Only real transitions count, so a repeated Dead state does not reschedule Respawn.
            if (before == after) return;
            if (after == EntityState.Dead)
            {
                positionBeforeDeath = HeightMap.CalcPositionWithHeight(hero.Position) + new UnityEngine.Vector3(0,0,0.01f); //avoid pos bug client side
                // Passes unless the cooldown ends more than 3 s from now. A cooldown ending in 2 s
                // still passes, because the scheduled Respawn runs after it and checks the
                // cooldown again.
                if (nextAllowedRespawnInDeathplace < UnityEngine.Time.time + 3f)
                {
                    skillParent.RunFunAfterTime(Respawn, 3);
                    hero.RespawnInterval = 3.1f;
                    var dustRingFX = EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.DustRing], 
                        EffectManager.instance.trans, hero.Position, UnityEngine.Quaternion.identity);
                    dustRingFX.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;
                }
            }
        }

        private void OnHandleHit(float dmg, IAttackerControllable attacker, Skill skill)
        {
            // True only once the cooldown has expired; since it is set on every hit or heal, the
            // flag follows the cooldown.
            hero.LocalEntity.IsManualRespawning = nextAllowedRespawnInDeathplace < UnityEngine.Time.time;
        }

        private void OnHandleSupport(float heal, IAttackerControllable supporter, Skill skill)
        {
            hero.LocalEntity.IsManualRespawning = nextAllowedRespawnInDeathplace < UnityEngine.Time.time;
        }

        private void Respawn()
        {
            // Checked again at run time: if the hero was revived meanwhile, or the cooldown is
            // still running, nothing happens.
            if (nextAllowedRespawnInDeathplace < UnityEngine.Time.time && hero.State == EntityState.Dead)
            {
                // Only the game master moves, revives and calls HandleSupport with minus half the
                // max life; every peer still schedules the position update, moves the camera for
                // its own hero and starts the cooldown.
                if (NetworkManager.IsGameMaster)
                {
                    hero.FixedPosition = positionBeforeDeath;
                    hero.Controller.Respawn(positionBeforeDeath);
                    hero.Controller.HandleSupport(hero.MaxLife * -0.5f, hero, skillParent);
                }
                
                // One second later the position is snapped to terrain height and the quad tree
                // entry is refreshed.
                skillParent.RunFunAfterTime(UpdatePosition, 1f);
                if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHero.Id == hero.Id)
                {
                    CameraController.instance.SmoothLookAtPoint(hero.FixedPosition);
                }
                // Starts a 60-second cooldown: a revive at t=100 blocks another until t=160.
                nextAllowedRespawnInDeathplace = UnityEngine.Time.time + 60f;
            }
        }

        private void UpdatePosition()
        {
            hero.Position = HeightMap.CalcPositionWithHeight(hero.Position);
            hero.LocalEntity.UpdateQTree(true);
        }

    }
}
