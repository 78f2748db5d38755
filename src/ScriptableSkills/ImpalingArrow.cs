/*
 * Shoots a projectile that damages the first non-minion enemy it hits, pushes the enemy along the
 * shot direction and stuns it. Activate records the shot's start and end and, for the local
 * player, shows a channeling bar for the bullet's wait time. OnBulletExplode hides the bar again.
 * Damage is shared with IMakesDamage.Damage through CalcFullDmg.
 */
using Assets._Controllable._EntityPreferences;
using Assets._Effects.Skills.ScriptableSkills;
using _GUI;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class ImpalingArrow : ScriptableSkill, IMakesDamage
    {
        private string dmgStr;
        private Vector3 targetPos;
        private Vector3 begin;
        private float customDmgScale;
        private float customStun;
        private float customCooldown;

        float IMakesDamage.Damage
        {
            get { return CalcFullDmg(); }
        }

        //=============================
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);
        }
        public override void PostInitialize()
        {
            base.PostInitialize();
            #region Customisation
            // Customisation value 0 adds to a damage multiplier of 1, value 1 lengthens the stun,
            // and value 2 shortens the cooldown.
            customDmgScale = CustomizationValue(0) + 1;
            customStun = CustomizationValue(1);
            customCooldown = CustomizationValue(2);
            skillParent.ChangeCoolDown(-customCooldown);
            #endregion
        }

        public override bool Activate(Vector3 beg, Vector3 end)
        {
            // Start and end are kept for OnBulletHit, which derives the push direction from them.
            targetPos = end;
            begin = beg;

            if (SkillHeroIsLocal)
            {
                GUIManager.instance.GameLayout.ChannelingHUDItem.StartChanneling(
                skillParent.Bullet.sendWaitTime, skillParent, 0f
                );
            }

            return true;
        }


        public override void OnBulletHit(IEntityControllable victim)
        {
            base.OnBulletHit(victim);

            if (victim.EntityTeam == hero.EntityTeam) return;
            if (victim.EntityType == EType.Minion) return;

            float fulldmg = CalcFullDmg();

            victim.Controller.HandleHit(fulldmg, hero, skillParent, false);

            Vector3 victim_hero = victim.Position - hero.Position;
            float lengthToTarget = victim_hero.magnitude;

            //Make slide direction from hero to target.
            begin.y = targetPos.y;
            // Heights were matched just above so the push stays horizontal. For example, begin
            // (0,0,0) and target (4,0,3) give direction (0.8,0,0.6) and a push of (2.4,0,1.8).
            Vector3 begin_target = targetPos - begin;

            if (victim.IsMover)
            {
                // The victim slides 3 units from its current position over 0.2.
                victim.Controller.SlideToPosition(
                    begin_target.normalized * 3 + victim.Position,
                    0.2f
                );

                // A new stun is built for each hit, lasting 0.5 plus the customised extra.
                EntityBoost stun = new EntityBoost(
                    1f, false,
                    BoostType.Stunned, 0.5f + customStun,
                    hero, skillParent
                );
                victim.Controller.HandleEntityBoost(stun);
            }
        }

        public override void OnBulletExplode(Vector3 pos)
        {
            base.OnBulletExplode(pos);

            // Only the local player's GUI shows the channeling bar, so only it stops the bar.
            if (SkillHeroIsLocal)
            {
                GUIManager.instance.GameLayout.ChannelingHUDItem.StopChanneling();
            }
        }

        //Dmg formula
        private float CalcFullDmg()
        {
            // For example, an AP-scaled value of 120 with customisation value 0 of 0.5 gives 180.
            return ScaleToAP(CalcStr(dmgStr)) * customDmgScale;
        }
    }
}
