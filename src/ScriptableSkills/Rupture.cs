/*
 * Channels, dashes the hero to a target point and breaks the ground there. Activate stores the end
 * point at terrain height, computes damage and wall length, and schedules DashToEnd after the
 * bullet's send wait time; for the local hero it shows a channeling bar until the bullet explodes.
 * DashToEnd slides the hero to the end over dashTime and schedules HitTheGround. Enemy movers hit
 * by the bullet in the meantime are slid past the end point within the remaining dash time.
 * HitTheGround stuns everything targetable within the secondary range, damages enemies, rings the
 * hero with six wall spawns, then ends the bullet.
 */
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._EntityLogic.ScriptableValues;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
    public class Rupture : ScriptableSkill
    {
        UnityEngine.Vector3 end, beg;
        float dmg, lenOfWall;
        /// <summary>
        /// This value sets the slide duration, the animation length and the delay before
        /// HitTheGround, so the three stay in step.
        /// </summary>
        float dashTime = 0.5f;

        private string dmgStr;
        private string lenOfWallStr;

        private float dashStartTime;


        private EntityBoost stun;

        private float customDmg;
        private float customWallLen;
        private float customRange;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            lenOfWallStr = GetScriptableVal(SkillDescriptionStatisticType.WallLength);
            stun = new EntityBoost(1f, false, BoostType.Stunned, 0.5f, hero, skillParent);
            
        }

        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1;
            customWallLen = CustomizationValue(1);
            customRange = CustomizationValue(2);
            skillParent.Range += customRange;
        }

        public override bool Activate(UnityEngine.Vector3 beg, UnityEngine.Vector3 end)
        {
            // The height comes from the terrain, so the dash ends on the ground.
            end.y = HeightMap.GetHeight(end);
            this.end = end;
            this.beg = beg;
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg) * customDmg;
            // Wall length customization is added, not multiplied.
            lenOfWall = CalcStr(lenOfWallStr) + customWallLen;
            skillParent.RunFunAfterTime(DashToEnd, skillParent.Bullet.sendWaitTime);
            if (SkillHeroIsLocal)
            {
                PersistentSingleton<GUIManager>.instance.GameLayout.ChannelingHUDItem.StartChanneling(skillParent.Bullet.sendWaitTime, skillParent, 0f);
            }
            return true;
        }

        public override void OnBulletExplode(UnityEngine.Vector3 pos)
        {
            base.OnBulletExplode(pos);
            if (SkillHeroIsLocal)
            {
                PersistentSingleton<GUIManager>.instance.GameLayout.ChannelingHUDItem.StopChanneling();
            }
        }



        private void DashToEnd()
        {

            // If the hero is blocked by boosts or is dead when the channel ends, the dash is
            // skipped and the bullet is exploded.
            if (hero.IsCastingBlockedByBoostsOrDeath == false)
            {
                hero.SetTemporaryAnimationState(300000, 1.0f, dashTime);
                dashStartTime = UnityEngine.Time.time;
                hero.Controller.SlideToPosition(end, dashTime);
                skillParent.RunFunAfterTime(HitTheGround, dashTime);
            }
            else if (lastBullet != null)
                lastBullet.ForceExplode();
        }

        public override void OnBulletHit(IEntityControllable target)
        {
            if (target.EntityTeam == hero.EntityTeam || !target.IsMover || !target.IsTargetable)
                return;
            // The target is sent two radii beyond end, continuing along its line toward end. The
            // duration is what remains of the dash: a hit 0.2 s into a 0.5 s dash gives 0.3 s.
            target.Controller.SlideToPosition(end + (end - target.Position).normalized * target.Radius * 2, dashTime - (UnityEngine.Time.time - dashStartTime));
        }

        private void HitTheGround()
        {
            // Rechecked on landing, because the hero can be stunned or killed during the dash.
            if (hero.IsCastingBlockedByBoostsOrDeath)
            {
                if (lastBullet != null && !lastBullet.IsExploded)
                    lastBullet.ForceExplode();
                return;
            }
            hero.SetTemporaryAnimationState(900000, 1.0f, 0.5f);

            var ents = QTree.QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.SecondaryRange);
            foreach (var e in ents)
            {
                // The stun has no team check, so allies in range are stunned too; only the damage
                // is limited to enemies.
                if (!e.IsTargetable) continue;
                e.Controller.HandleEntityBoost(stun);
                if (e.EntityTeam != hero.EntityTeam)
                {
                    e.Controller.HandleHit(dmg, hero, skillParent);
                }
            }

            const int count = 6;
            var rotationOffset = 0f;
            // Walls are spaced 360/6 = 60 apart in rotationOffset. The first, at offset 0 (sin 0,
            // cos 1), sits secondaryRange along +Z from the hero.
            var angleByParts = 360f / count;
            for (int i = 0; i < count; i++)
            {
                var posX = hero.Position.x + UnityEngine.Mathf.Sin((rotationOffset) * 0.017444445f) * skillParent.SecondaryRange;
                var posZ = hero.Position.z + UnityEngine.Mathf.Cos((rotationOffset) * 0.017444445f) * skillParent.SecondaryRange;
                
                // Each wall is placed on the terrain height, given the hero's position as its
                // second argument, and scaled along X by the wall length.
                Singleton<SpawnManager>.instance.CreateSpawn(skillParent, new UnityEngine.Vector3(posX, HeightMap.GetHeight(posX, posZ), posZ), hero.Position,
                    new UnityEngine.Vector3(lenOfWall, 1, 1), skillParent.UsedSpawns[0], null);
                rotationOffset += angleByParts;
            }
            if (lastBullet != null && !lastBullet.IsExploded)
                lastBullet.ForceExplode();
        }
    }
}
