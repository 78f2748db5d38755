/*
 * Spawns a thorn object at each given point and passes the caster's customisation values to each
 * thorn. Each thorn's bind logic then roots and damages enemies it touches. PathOfThorns.Activate
 * creates the spawns and plays one sound at their average position. Its callback OnSpawn copies
 * the damage scale and extra root time into the spawn's PathOfThornsBind. PathOfThornsBind works
 * out damage and root time in Activate and applies them in OnBulletHit, marking each victim so
 * that thorns catch it only once while the mark lasts.
 */
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace ScriptableSkills
{
    public class PathOfThorns : ScriptableSkill
    {
        private float customDmgScale;
        private float customRoot;
        private float customRange;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
        }
        public override void PostInitialize()
        {
            base.PostInitialize();
            #region Customisation
            // Customisation value 0 is a bonus fraction on top of a multiplier of 1: 0 leaves
            // damage unchanged, and 0.25 gives ×1.25.
            customDmgScale = CustomizationValue(0) + 1;
            customRoot = CustomizationValue(1);
            customRange = CustomizationValue(2);
            // The extra range is added to the parent skill each time PostInitialize runs.
            skillParent.Range += customRange;
            #endregion
        }

        public override bool Activate(Vector3[] points)
        {

            Vector3 middle = Vector3.zero;

            // Each point gets its own spawn, moved to the closest allowed position, and the points
            // are summed so the sound can be placed at their average.
            foreach (var point in points)
            {
                middle += point;
                SpawnManager.instance.CreateSpawn(
                    skillParent,
                    GetClosestPossiblePos(point),
                    string.Empty,
                    OnSpawn
                );
            }
            // This is the average of the points, e.g. (0,0,0) and (4,0,2) give (2,0,1). The sound
            // plays there for the skill's WorkTime.
            middle /= points.Length;
            var audioEvent = skillParent.GetAudioEvent(SkillAudioEventCode.ThornsAppear);
            AudioManager.instance.PlaySpecialEvent(hero, audioEvent, middle, skillParent.WorkTime);

            return true;
        }

        private void OnSpawn(ISpawnControllable spawn)
        {
            // Only an attacking spawn carries a Skill whose bind can be configured. Anything else
            // is logged and left unconfigured.
            var asSpawn = spawn as IAttackingSpawnControllable;
            if (asSpawn == null)
            {
                Debug.LogError("OnSpawn got null attacker spawn");
                return;
            }

            // The spawn's scriptable skill must be a PathOfThornsBind, or the explicit cast throws
            // InvalidCastException. Until these fields are copied, the bind's damage scale is 0,
            // so its hits deal no damage.
            PathOfThornsBind thornsBind = (PathOfThornsBind)asSpawn.Skill.ScriptableSkill;
            thornsBind.customDmgScale = customDmgScale;
            thornsBind.customRoot = customRoot;
        }
    }

    public class PathOfThornsBind : ScriptableSkill
    {
        // root time after first contact to root, after it thornes disapear
        private string dmgStr;
        private string rootTimeStr;
        private float dmg;
        /// <summary>
        /// This marker boost has no stat effect and lasts 3.5. Its stack count on a target decides
        /// whether that target was already caught.
        /// </summary>
        private EntityBoost thornsVictimBoost;
        private EntityBoost root;
        private float rootTime;
        private float startTime;
        public float customDmgScale;
        public float customRoot;

        //************* General Methods***************
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);
            rootTimeStr = GetScriptableVal(1);
            // The thorn object itself cannot be targeted.
            skillParent.Sender.IsTargetable = false;
            thornsVictimBoost = new EntityBoost(
                1f, false,
                BoostType.None, 3.5f,
                hero, skillParent,
                "Thorns victim", -1, 1
            );
            // The root is a snare credited to the TrueSender, with an id offset from the parent
            // skill's hash code. Its duration is set on each hit in OnBulletHit.
            root = new EntityBoost(
                1, false,
                BoostType.Snare, 0,
                skillParent.TrueSender, skillParent,
                "Thorns root",
                skillParent.GetHashCode() + 13,
                1
            );
        }

        #region Hit
        /// <summary>
        /// Damage (scaled by ability power) and root time are evaluated once at activation and
        /// reused for every hit of this thorn.
        /// </summary>
        public override bool Activate()
        {
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg);
            rootTime = CalcStr(rootTimeStr);
            startTime = Time.time;
            return true;
        }
        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);

            if (target.IsBuilding) return;
            // Only enemy, targetable, moving entities with no "Thorns victim" stack are caught.
            // The marker applied below carries that name, so no thorn catches the same target
            // again while it lasts.
            if (target.IsTargetable && target.IsMover && target.EntityTeam != hero.EntityTeam
                && GetStackCount(thornsVictimBoost.name, target.NonEffectBoosts) < 1)
            {
                // Root duration is the scripted value plus the caster's customisation, e.g. 1.2 +
                // 0.3 = 1.5. Because one root object is shared, its activeTime is rewritten before
                // each use.
                root.activeTime = rootTime + customRoot;
                target.Controller.HandleEntityBoost(root);
                target.Controller.HandleEntityBoost(thornsVictimBoost);
                target.Controller.HandleHit(dmg * customDmgScale, hero, skillParent, false);

                Transform tf = EffectManager.CreateFxEffect<Transform>
                    (skillParent.FXEffects[(int)UsedFx.ENTANGLE], 
                    EffectManager.instance.trans,
                    target.Position,
                    target.Rotation,
                    -1
                    );
                // The entangle effect reuses an existing Autodestroy component or adds one. It
                // lives exactly as long as the root just applied.
                var autoDest = tf.GetComponent<Autodestroy>() ?? tf.gameObject.AddComponent<Autodestroy>();
                autoDest.liveTime = root.activeTime;
            }
        }
        #endregion
        // ------------------------------------------------------------------------
        #region Usable objects
        private enum UsedFx
        {
            ENTANGLE
        }
        #endregion
    }
}
