/*
 * Manages ice reflections for a hero. The active cast finds the enemy nearest the target point
 * within explosion range and damages every enemy around it; half a second later it creates a
 * reflection at that enemy's position. Each reflection is an effect object tinted by whether the
 * local player shares the hero's team. It carries an area trigger that slows and chips enemies
 * inside it, and is appended to a list kept in the skill's ScriptableData under key 0, which other
 * skills of the hero also read or add to. PostInitialize also hooks the hero's death to spawn a
 * passive hailstorm area that damages, slows and stacks a mist effect on enemies; OnSkillDestroy
 * removes that hook.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets.game;
using Assets._EntityLogic.ScriptableValues;
using Assets._Controllable._EntityPreferences;
using Assets._Manager;
using Assets._Common;
using Assets._Client;

namespace ScriptableSkills
{
    public class ReflectionInIce : ScriptableSkill
    {
        private string dmgStr;
        private string slowFactorStr;
        
        private float dmg;
        private ISpawnControllable lastShield;
        /// <summary>
        /// Ally reflections are near-white and enemy ones red-tinted, as seen from the local
        /// player's team.
        /// </summary>
        private UnityEngine.Color iceAllyColor = new UnityEngine.Color(0.89f, 0.89f, 0.89f);
        private UnityEngine.Color iceEnemyColor = new UnityEngine.Color(0.89f, 0.1f, 0.1f);
        private EntityBoost slow;
        private EntityBoost mistSlow;
        private float slowFactor;

        private float customDmg;
        private float customRadius;
        private float customSlow;
        private enum UsedFX
        {
            Reflection,
            ReflectionExplode,
            SkillExplosion,
            PassiveHailstorm
        }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            slowFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Slow);

            
            // One boost instance is shared by all reflection triggers, and its value is set for
            // each target right before use.
            slow = new EntityBoost(0f, false, BoostType.MSpeed, 1.5f, hero, skillParent);
            
        }

        private void InitCustomization()
        {

            customDmg = CustomizationValue(0) + 1;
            customRadius = CustomizationValue(1);
            customSlow = CustomizationValue(2);

            // Radius customization is additive here, while damage uses the value plus one as a
            // multiplier.
            skillParent.ExplosionRange += customRadius;

        }

        public override bool Activate(UnityEngine.Vector3 pos)
        {
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            slowFactor = CalcStr(slowFactorStr);

            var entsInExplRange = QTree.QuadTreeFinder.FindCircle(new UnityEngine.Vector2(pos.x, pos.z), skillParent.ExplosionRange);
            Entity enemy = null;
            // The bound is compared against squared distance, so 10000 acts as a starting limit of
            // 100 units.
            float dist = 10000f;
            foreach (Entity e in entsInExplRange)
            {
                if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam)
                    continue;
                var sqDist = (e.Position - pos).sqrMagnitude;
                if (sqDist < dist)
                {
                    dist = sqDist;
                    enemy = e;
                }
            }
            // When no enemy is in range nothing is hit, but the cast still returns true.
            if (enemy != null)
            {
                HitTarget(enemy);
            }

            return true;
        }

        private void ShowExplosion(UnityEngine.Vector3 pos)
        {
            EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.SkillExplosion], EffectManager.instance.trans, pos, UnityEngine.Quaternion.identity);
        }

        private void HitTarget(Entity target)
        {
            // After the delay the reflection is placed at the target's position at that moment,
            // not where it stood when hit.
            GameManager.instance.StartFunctionAfterTime(CreateReflection, .5f, target);

            // The damage circle is centered on the chosen enemy, not on the cast point, and has no
            // building check.
            var entsInExplRange = QTree.QuadTreeFinder.FindCircle(target.QuadTreePosition, skillParent.ExplosionRange);

            foreach (Entity e in entsInExplRange)
            {
                if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam)
                    continue;
                e.Controller.HandleHit(dmg, hero, skillParent);
            }
        }

        private void CreateReflection(object target)
        {
            Entity targetEntity = (Entity)target;
            CreateReflection(targetEntity.Position, targetEntity);
        }

		/// <summary>
		/// Returns null until the first CreateReflection call, because the list is only stored
		/// then.
		/// </summary>
		public System.Collections.Generic.List<UnityEngine.Transform> Reflections
		{
			get
			{
				object reflectionOut = null;
				skillParent.ScriptableData.TryGetValue(0, out reflectionOut);
				return reflectionOut as System.Collections.Generic.List<UnityEngine.Transform>;
			}
		}

        public void CreateReflection(UnityEngine.Vector3 position, IEntityControllable reflectionTarget)
        {
            object reflectionOut = null;
            List<UnityEngine.Transform> reflections = null;
            // The list is created on first use and stored under key 0, so every skill that looks
            // it up shares the same instance.
            if (!skillParent.ScriptableData.TryGetValue(0, out reflectionOut))
            {
                reflections = new List<UnityEngine.Transform>();
                skillParent.ScriptableData[0] = reflections;
            } else
            {
                reflections = (List<UnityEngine.Transform>)reflectionOut;
            }

            
            var reflection = EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.Reflection], EffectManager.instance.trans, position, UnityEngine.Quaternion.identity);
            //clone body
            if (Singleton<QualityManager>.instance.GameQuality >= QualityManager.Quality.High && reflectionTarget.EntityType == EType.Hero && reflectionTarget.MainRenderer.isVisible)
            {
                var skinMesh = reflectionTarget.MainRenderer as UnityEngine.SkinnedMeshRenderer;
                if (skinMesh != null)
                {
                    var bakedTriss = new UnityEngine.Mesh();
                    skinMesh.BakeMesh(bakedTriss);
                    bakedTriss.name = "ReflectionFromTriss";
                    var meshFilter = reflection.GetComponentInChildren<UnityEngine.MeshFilter>();
                    if (meshFilter != null)
                    {
                        meshFilter.mesh = bakedTriss;
                        meshFilter.transform.rotation = reflectionTarget.MainRenderer.transform.rotation;
                    }
                    else
                    {
                        // Without a MeshFilter, the baked mesh goes onto a child
                        // SkinnedMeshRenderer instead.
                        var smeshRenderer = reflection.GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();
                        smeshRenderer.sharedMesh = bakedTriss;
                        smeshRenderer.transform.rotation = reflectionTarget.MainRenderer.transform.rotation;
                    }
                }
            }
            // West is the default when there is no local hero, so the tint can still be chosen.
            var localTeam = Team.West;
            if (PlayerManager.instance.LocalHero != null)
            {
                localTeam = PlayerManager.instance.LocalHero.EntityTeam;
            }
            reflection.GetComponentInChildren<UnityEngine.Renderer>().material.SetColor("_Color", localTeam == hero.EntityTeam ? iceAllyColor : iceEnemyColor);
            reflection.gameObject.AddComponent<CreateEffectOnObjectDisable>().effect = skillParent.FXEffects[(int)UsedFX.ReflectionExplode];
            var skill = reflection.gameObject.AddComponent<SkillTrigger>();
            skill.Initialize(SkillTriggerType.Area, new UnityEngine.Vector2[] { new UnityEngine.Vector2(position.x, position.z) }, 1, 3.5f, 11f);
            // The trigger callback is where reflections slow and damage enemies.
            skill.onEntityTrigger += OnReflectionTrigger;
            reflections.Add(reflection);
        }

        private void OnReflectionTrigger(Entity e, SkillTrigger skill)
        {
            if (e.IsMover && e.IsTargetable && e.EntityTeam != hero.EntityTeam)
            {
                var enemy = (Mover)e;
                // The cast's slow factor plus the customization offset: 0.3 + 0.1 on base speed
                // 300 gives -120. slowFactor is only set in Activate, so reflections use the
                // latest cast's value, or 0 before any cast.
                slow.val = -(slowFactor + customSlow) * enemy.MoveSpeedBaseValue;
                e.Controller.HandleEntityBoost(slow);
                //aoe dmg
                e.Controller.HandleHit(e.MaxLife * 0.01f, hero, skillParent);
            }
        }

        public override void PostInitialize()
        {
            InitCustomization();
            //get passive
            hero.onDeath += hero_onDeath;
            // The mist slow is attributed to the hero's skill at index 3 and carries a name, which
            // labels the stacks created in OnHailstormTrigger.
            mistSlow = new EntityBoost(0f, true, BoostType.MSpeed, 3f, hero, hero.GetSkill(3), "MistSlow");
            // Maps a victim's Id to the Time.time when a stack was last added to it.
            lastPassiveStackAdd = new Hashtable();
            hero.LocalEntity.deadHidingStart = 0f;
        }

        private void hero_onDeath(IEntityControllable obj)
        {
            TriggerPassive();
        }

        private void TriggerPassive()
        {
            // A plain GameObject carries the trigger, placed at the hero's position at death.
            var reflection = new UnityEngine.GameObject("TrissPassiveTrigger");
            var skill = reflection.AddComponent<SkillTrigger>();
            skill.Initialize(SkillTriggerType.Area, new UnityEngine.Vector2[] { hero.QuadTreePosition }, 1f, 5f, 5f);
            skill.onEntityTrigger += OnHailstormTrigger;
            EffectManager.CreateFxEffect<UnityEngine.Transform>(skillParent.FXEffects[(int)UsedFX.PassiveHailstorm], EffectManager.instance.trans, 
                HeightMap.CalcPositionWithHeight(hero.Position), UnityEngine.Quaternion.identity);
        }

        private Hashtable lastPassiveStackAdd;
        private void OnHailstormTrigger(Entity victim, SkillTrigger trigger)
        {
            // Only enemy, targetable movers are affected.
            if (victim.EntityTeam == hero.EntityTeam || !victim.IsTargetable || !victim.IsMover) return;

            victim.Controller.HandleHit(victim.MaxLife * 0.01f, hero, skillParent);
            mistSlow.val = -((Mover)victim).MoveSpeedBaseValue * 0.1f;
            victim.Controller.HandleEntityBoost(mistSlow);
            float lastAdd = 0f;
            // A victim with no entry defaults to 0, so its first trigger adds a stack once game
            // time exceeds the slow duration.
            if (lastPassiveStackAdd.ContainsKey(victim.Id)) lastAdd = (float)lastPassiveStackAdd[victim.Id];
            // A victim gets at most one stack per slow duration: with activeTime 3, hits at t=10
            // and t=12 add one stack, and a hit at t=13.5 adds another.
            if (UnityEngine.Time.time - lastAdd > mistSlow.activeTime)
            {
                lastPassiveStackAdd[victim.Id] = UnityEngine.Time.time;
                EffectManager.CreateStack(skillParent.StackEffects[0], mistSlow.Name, victim);
            }
        }

        public override void OnSkillDestroy()
        {
            base.OnSkillDestroy();
            // Unsubscribing stops the destroyed skill from still reacting to the hero's death.
            if (hero != null)
                hero.onDeath -= hero_onDeath;
        }
    }
}
