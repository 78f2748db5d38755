/*
 * Initialize must run before anything else, because almost every member reads Data or Sender.
 * Initialize also builds the skill's script by looking its type up by name. Each Activate overload
 * asks the script first, then passes that answer, a start point and an end point to Run. On
 * success, Run starts the cooldown, adds the mana cost to a hero's LostMana, and either shoots the
 * first bullet along a two-point path or, with no bullet but a target, calls BulletHit at once.
 * BulletHit and BulletExplode raise their event first and then tell the script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets.PrefabScripts;
using UnityEngine;

/// <summary>
/// A skill of an entity, made from its data: its targeting, level, ranges, cooldown and mana cost,
/// bullets, effects and spawns. Activating it runs its script (the ScriptableSkill class of the
/// skill's name, if any), starts the cooldown and sends its bullet; a bullet's hits and explosion
/// go back to the script. A skill with a period activates itself every period seconds.
/// </summary>
public class Skill : MonoBehaviour
{
    public enum TargetType
    {
        None,
        Entity,
        Pos,
        Line,
        Curve
    }

    public delegate void AfterTimeRunFun();

    public delegate void AfterTimeRunFunArg(object arg);

    /// <summary>The talent values of the skill (0 for a slot without one).</summary>
    public float[] customization = new float[0];

    public readonly Dictionary<int, object> ScriptableData = new Dictionary<int, object>();

    /// <summary>
    /// Holds the absolute Time.time at which the cooldown ends, not a remaining duration. For
    /// example, a cooldown of 8 started at time 100 stores 108, and 0 means ready.
    /// </summary>
    private float _cooldownEnd;
    /// <summary>
    /// Starts at 0, so a periodic skill fires on the first Update in which its sender is not dead.
    /// </summary>
    private float _nextPeriodTime;

    /// <summary>
    /// Raised for every hit that passes through BulletHit, with a null bullet when Run hits a
    /// target directly because the skill has no bullet.
    /// </summary>
    public event Action<Skill, BulletEffect, IEntityControllable> onSkillBulletHit;

    /// <summary>
    /// Raised only from CurrentBulletHit.
    /// </summary>
    public event Action<IEntityControllable> onCurrentBulletHit;

    public event BulletPosEvent onCurrentBulletExplode;

    public SkillData Data { get; private set; }
    public string SkillName { get { return Data.skillName; } }
    public string LocalizedSkillName { get { return Data.LocalizedSkillName ?? SkillName; } }
    public SkillType Type { get { return Data.type; } }
    public int GlobalId { get; set; }
    public int Level { get; set; } = 1;
    public int MaxLevel { get { return Data.maxLevel; } }
    public TargetType TargetingType { get { return Data.targetType; } }
    public float Range { get; set; }
    public float ExplosionRange { get; set; }
    public float SecondaryRange { get; private set; }
    public float WorkTime { get; set; }
    public float CoolDown { get; private set; }
    public float ManaCost { get { return Data.manaCost; } }
    public Texture Icon { get; private set; }
    public string[] FXEffects { get { return Data.fx; } }
    public string[] StackEffects { get { return Data.stacks; } }
    public string[] UsedSpawns { get { return Data.spawns; } }
    public BulletData[] Bullets { get { return Data.bullets; } }
    /// <summary>
    /// Only this first entry is ever shot by Run; any other bullets in Data.bullets are not sent
    /// from this class.
    /// </summary>
    public BulletData Bullet { get { return Data.bullets.Length > 0 ? Data.bullets[0] : null; } }
    public IEntityControllable Sender { get; private set; }
    public IAttackerControllable TrueSender { get; private set; }
    public ScriptableSkill ScriptableSkill { get; private set; }
    /// <summary>
    /// Computed again on each read. string.GetHashCode is not guaranteed to be the same across
    /// processes, so compare these values only within one run.
    /// </summary>
    public int NameHashCode { get { return SkillName.GetHashCode(); } }
    /// <summary>
    /// Clamped at zero. With _cooldownEnd 108, time 105 gives 3, and any time from 108 on gives 0.
    /// </summary>
    public float CooldownLeft { get { return Mathf.Max(0f, _cooldownEnd - Time.time); } }

    /// <summary>Learnt, cooled down and paid for by the sender's mana.</summary>
    public bool IsReady
    {
        get
        {
            var hero = Sender as IHeroControllable;
            // Level 0 counts as not learnt. Entities that are not heroes have no mana check at
            // all.
            return Level > 0 && CooldownLeft <= 0f && (hero == null || hero.Mana >= ManaCost);
        }
    }

    /// <summary>The sender is the entity that holds the skill; the true sender, a spawn's owner.</summary>
    public void Initialize(IAttackerControllable owner, SkillData data)
    {
        Data = data;
        name = data.skillName;
        Sender = owner;
        var spawn = owner as ISpawnControllable;
        // Falls back to the owner itself when the owner is no spawn or its SpawnOwner is no
        // attacker. TrueSender, not Sender, is what ShotBullet receives.
        TrueSender = spawn != null && spawn.SpawnOwner is IAttackerControllable ? (IAttackerControllable)spawn.SpawnOwner : owner;
        Range = data.range;
        ExplosionRange = data.explosionRange;
        SecondaryRange = data.secondaryRange;
        WorkTime = data.workTime;
        CoolDown = data.cooldown;
        // The icon is a new empty Texture that carries only the skill's name.
        Icon = new Texture { name = data.skillName };
        // A type name without an assembly name is searched only in the calling assembly and
        // mscorlib. If no class ScriptableSkills.<skillName> deriving from ScriptableSkill is
        // found there, ScriptableSkill stays null and the skill runs without a script.
        System.Type script = System.Type.GetType("ScriptableSkills." + data.skillName);
        if (script != null && script.IsSubclassOf(typeof(ScriptableSkill)))
        {
            ScriptableSkill = (ScriptableSkill)Activator.CreateInstance(script);
            ScriptableSkill.Initialize(data.commands, this);
        }
    }

    /// <summary>Called once all skills of the owner exist.</summary>
    public void PostInitialize()
    {
        if (ScriptableSkill != null)
        {
            ScriptableSkill.PostInitialize();
        }
    }

    public bool Activate()
    {
        // Aims Range units along the sender's forward. A sender at (0,0,0) facing +z with Range 5
        // sends the bullet toward (0,0,5).
        return Run(ScriptableSkill == null || ScriptableSkill.Activate(), Sender.Position, Sender.Position + Sender.Trans.forward * Range, null);
    }

    /// <summary>Its bullet flies to the target and hits it; without a bullet the target is hit at once.</summary>
    public bool Activate(IEntityControllable target)
    {
        // The script's parameterless Activate decides here; the target goes only to Run, which
        // sets it on the bullet.
        return Run(ScriptableSkill == null || ScriptableSkill.Activate(), Sender.Position, target.Position, target);
    }

    public bool Activate(Vector3 position)
    {
        return Run(ScriptableSkill == null || ScriptableSkill.Activate(position), Sender.Position, position, null);
    }

    public bool Activate(Vector3 begin, Vector3 end)
    {
        return Run(ScriptableSkill == null || ScriptableSkill.Activate(begin, end), begin, end, null);
    }

    public bool Activate(Vector3[] points)
    {
        // Only the last point becomes the bullet's end. An empty array throws
        // IndexOutOfRangeException.
        return Run(ScriptableSkill == null || ScriptableSkill.Activate(points), Sender.Position, points[points.Length - 1], null);
    }

    private bool Run(bool activated, Vector3 from, Vector3 to, IEntityControllable target)
    {
        // A refusal by the script leaves cooldown and mana untouched.
        if (!activated)
        {
            return false;
        }
        // Uses CoolDown as it is now, so ChangeCoolDown affects only later activations. Run does
        // not check IsReady; callers must check it.
        _cooldownEnd = Time.time + CoolDown;
        var hero = Sender as IHeroControllable;
        if (hero != null)
        {
            // Mana is not subtracted here but added to the hero's LostMana.
            hero.LostMana += ManaCost;
        }
        if (Bullet != null)
        {
            BulletEffect bullet = EffectManager.ShotBullet(Bullet, from, TrueSender, Bullet.sendWaitTime, this);
            bullet.target = target;
            // The bullet gets a straight two-point path from the start point to the end point, and
            // its target may be null.
            bullet.DefineWaypoints(new[] { from, to });
            if (ScriptableSkill != null)
            {
                // Runs after the target and waypoints are set, so the script sees the bullet fully
                // set up.
                ScriptableSkill.OnBulletSpawn(bullet);
            }
        }
        else if (target != null)
        {
            // With neither a bullet nor a target, activating only starts the cooldown and charges
            // mana.
            BulletHit(null, target);
        }
        return true;
    }

    public void BulletHit(BulletEffect bullet, IEntityControllable target)
    {
        if (onSkillBulletHit != null)
        {
            onSkillBulletHit(this, bullet, target);
        }
        if (ScriptableSkill != null)
        {
            ScriptableSkill.OnBulletHit(target);
        }
    }

    public void BulletExplode(Vector3 position)
    {
        if (onCurrentBulletExplode != null)
        {
            onCurrentBulletExplode(position);
        }
        if (ScriptableSkill != null)
        {
            ScriptableSkill.OnBulletExplode(position);
        }
    }

    /// <summary>Told by the script of each hit of its current bullet.</summary>
    public void CurrentBulletHit(IEntityControllable target)
    {
        if (onCurrentBulletHit != null)
        {
            onCurrentBulletHit(target);
        }
    }

    public void OnEnableSkill()
    {
        if (ScriptableSkill != null)
        {
            ScriptableSkill.OnEnableSkill(this);
        }
    }

    public float CustomizationValue(int slot)
    {
        // Slots past the end give 0; a negative slot throws. For example, with two values, slot 3
        // gives 0.
        return slot < customization.Length ? customization[slot] : 0f;
    }

    public AudioEvent GetAudioEvent(SkillAudioEventCode code)
    {
        // Joins the skill name and the enum member's name. A skill named X with code ThornsAppear
        // gives "X/ThornsAppear".
        return new AudioEvent(SkillName + "/" + code);
    }

    public void ChangeCoolDown(float delta)
    {
        // Leaves a running cooldown's end time as it is.
        CoolDown += delta;
    }

    public void ResetCooldown()
    {
        // Makes CooldownLeft 0 at once.
        _cooldownEnd = 0f;
    }

    public void RunFunAfterTime(AfterTimeRunFun function, float delay)
    {
        // The coroutine runs on this component, so Unity stops it if the object is deactivated or
        // destroyed before the delay ends. WaitForSeconds follows the game's time scale.
        StartCoroutine(RunAfterTime(delay, () => function()));
    }

    public void RunFunAfterTime(AfterTimeRunFunArg function, float delay, object arg)
    {
        StartCoroutine(RunAfterTime(delay, () => function(arg)));
    }

    private static IEnumerator RunAfterTime(float delay, Action function)
    {
        yield return new WaitForSeconds(delay);
        function();
    }

    private void Update()
    {
        // Missed periods are not caught up. Activate does not check IsReady, so a periodic skill
        // fires regardless of cooldown or mana, and Run still charges the mana.
        if (Data != null && Data.period > 0f && Time.time >= _nextPeriodTime && Sender.State != EntityState.Dead)
        {
            // The next time is set before activating, so even a refused activation waits a full
            // period.
            _nextPeriodTime = Time.time + Data.period;
            Activate();
        }
    }

    private void OnDestroy()
    {
        if (ScriptableSkill != null)
        {
            ScriptableSkill.OnSkillDestroy();
        }
    }
}
