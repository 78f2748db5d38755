using System.Collections.Generic;
using System.Linq;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// The script of a skill (a class of the namespace ScriptableSkills named as the skill): what it
/// does when activated and when its bullet hits, with the helpers that read the skill's data.
/// </summary>
public abstract class ScriptableSkill
{
    protected IHeroControllable hero;
    protected Skill skillParent;
    protected BulletEffect lastBullet;

    public BulletEffect LastBullet { get { return lastBullet; } }

    /// <summary>The skill's hero is the local player's.</summary>
    protected bool SkillHeroIsLocal
    {
        get
        {
            IHeroControllable local = Singleton<PlayerManager>.instance.LocalHero;
            return local != null && hero != null && local.Id == hero.Id;
        }
    }

    public virtual void Initialize(string[] commands, Skill skillParent)
    {
        this.skillParent = skillParent;
        hero = skillParent.TrueSender as IHeroControllable;
    }

    public virtual void PostInitialize()
    {
    }

    public virtual bool Activate()
    {
        return true;
    }

    public virtual bool Activate(Vector3 pos)
    {
        return true;
    }

    public virtual bool Activate(Vector3 beg, Vector3 end)
    {
        return true;
    }

    public virtual bool Activate(Vector3[] points)
    {
        return true;
    }

    public virtual void OnBulletHit(IEntityControllable target)
    {
        skillParent.CurrentBulletHit(target);
    }

    public virtual void OnBulletExplode(Vector3 pos)
    {
    }

    public virtual void OnBulletSpawn(BulletEffect bullet)
    {
        lastBullet = bullet;
    }

    public virtual void OnEnableSkill(Skill skill)
    {
    }

    public virtual void OnSkillDestroy()
    {
    }

    /// <summary>The text of the skill description's value at that index.</summary>
    public string GetScriptableVal(int index)
    {
        return skillParent.Data.statistics[index].value;
    }

    public string GetScriptableVal(SkillDescriptionStatisticType type)
    {
        SkillStatistic statistic = skillParent.Data.statistics.FirstOrDefault(s => s.type == type);
        return statistic == null ? null : statistic.value;
    }

    /// <summary>A formula of the skill's data at the skill's level.</summary>
    public float CalcStr(string formula)
    {
        return SkillManager.Interpreter.Evaluate(formula, skillParent.Level);
    }

    /// <summary>Each point of the hero's ability power adds 1% to the value.</summary>
    public float ScaleToAP(float value)
    {
        return value * (1f + hero.AbilityPower / 100f);
    }

    public float CustomizationValue(int slot)
    {
        return skillParent.CustomizationValue(slot);
    }

    public int GetStackCount(string boostName, List<EntityBoost> boosts)
    {
        return boosts.Count(b => b.name == boostName);
    }

    public bool IsBoostOnList(string boostName, List<EntityBoost> boosts)
    {
        return GetStackCount(boostName, boosts) > 0;
    }

    /// <summary>The point on the ground nearest to the given one.</summary>
    public Vector3 GetClosestPossiblePos(Vector3 position)
    {
        return HeightMap.CalcPositionWithHeight(position);
    }

    /// <summary>Sideways out of the path from the hero to the point: where a charge pushes an entity.</summary>
    public Vector3 CalculatePushV(Vector3 point, IEntityControllable entity)
    {
        Vector3 path = point - hero.Position;
        Vector3 offset = entity.Position - hero.Position;
        path.y = offset.y = 0f;
        Vector3 push = offset - Vector3.Project(offset, path);
        return push.sqrMagnitude > 0f ? push : path;
    }

    /// <summary>Effects take the colours of the hero's skin; the effects here have none.</summary>
    public void FindAndSetCustomizationForVFX(Transform fx)
    {
    }

    /// <summary>A message to the local hero's player, on the HUD's quick message.</summary>
    public void ShowSkillMessage(string message)
    {
        if (SkillHeroIsLocal && GUIManager.instance.GameLayout != null)
        {
            GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, message);
        }
    }
}
