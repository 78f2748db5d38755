/*
 * Builds skills from one prefab plus per-name data taken from the scene's InitDataManager, and
 * keeps live skills in a table keyed by global id so that network run requests can find them.
 * CreateSkill loads the data on first use, instantiates and initializes the prefab, and on the
 * entity's master assigns and registers the next id. RunSkill looks a skill up by that id and
 * activates it according to its targeting type, using the fields of SkillRunData. Static tables
 * and the interpreter are shared game-wide and are emptied or released when the manager is
 * destroyed.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// this is a data class designed to send network effect runs
/// </summary>
public class SkillRunData
{
    /// <summary>
    /// Global id that RunSkill looks up in the manager's skill table.
    /// </summary>
    public int skillGlobalId;
    public IEntityControllable entityTarget;
    /// <summary>
    /// Pos reads index 0, Line reads indices 0 and 1, and Curve passes the whole array, so the
    /// array must be at least that long.
    /// </summary>
    public Vector3[] positionData;
}

/// <summary>
/// SkillManager is resposible of hosting the skill and creating one in the scene, instanciating them when requested
/// to do so.
/// </summary>
public class SkillManager : Singleton<SkillManager>
{

    public Skill skillPrefab;

    /// <summary>
    /// Stays null until InitSkills runs; CreateSkill treats null as the signal to load.
    /// </summary>
    private Dictionary<string, SkillData> skillsData = null;
    private Hashtable skills;
	public static Hashtable BansheePossesions;
	public static Hashtable OperatorBreachStacks;
	public static Hashtable ZoltanSpinningBullets;
	public static AbilityCalculator.AbilityInterpreter Interpreter;

    /// <summary>
    /// Static, so it is not reset when a manager is destroyed and recreated, and ids keep growing
    /// within the process.
    /// </summary>
    private static int skillCounter = 0;

	protected override void Awake()
	{
		Interpreter = new AbilityCalculator.AbilityInterpreter ();
		base.Awake();
	}

    public Dictionary<string, SkillData> SkillsData
    {
        get
        {
            return skillsData;
        }
    }

    /// <summary>
    /// If two entries share a skillName, the later one wins. The skill table is also replaced here,
    /// so any skills registered earlier are dropped.
    /// </summary>
    public void InitSkills()
    {
        var initDataMan = FindObjectOfType(typeof(InitDataManager)) as InitDataManager;
        skillsData = new Dictionary<string, SkillData>();
        for (var i = 0; i < initDataMan.Skills.Length; i++)
        {
            skillsData[initDataMan.Skills[i].skillName] = initDataMan.Skills[i];
        }

        skills = new Hashtable();
    }

    public static Skill CreateSkill(string skillName, IAttackerControllable owner)
    {
        if (Singleton<SkillManager>.instance.skillsData == null)
        {
            Singleton<SkillManager>.instance.InitSkills();
        }

        // The prefab is instantiated before the name lookup, which is why a failed lookup has to
        // destroy it again.
        var skillInstance = Instantiate(Singleton<SkillManager>.instance.skillPrefab) as Skill;

        SkillData skillData = null;
        if (!Singleton<SkillManager>.instance.skillsData.TryGetValue(skillName, out skillData))
        {
            Debug.LogError("Unable to get skill data for: \"" + skillName + "\"");
            Destroy(skillInstance.gameObject);
            return null;
        }

        skillInstance.Initialize(owner, skillData);

        if (owner.Controller.IsEntityMaster)
        {
            // Only the entity's master numbers the skill, pre-incrementing so ids start at 1, and
            // registers it under that id; other peers register the id through SetupSkillForGlobalId.
            skillInstance.GlobalId = ++skillCounter;
            Singleton<SkillManager>.instance.SetupSkillForGlobalId(skillInstance.GlobalId, skillInstance);
        }

        return skillInstance;
    }

    [Obsolete("Use public SkillEffect CreateOneTimeSkill(string skillName, IAttackerControllable owner, int skillLvl = 1)")]
	public Skill CreateOneTimeSkill(string skillName, int skillLvl, IAttackerControllable owner)
	{
		var skill = CreateSkill(skillName, owner);
		skill.Level = skillLvl;
		DestroySkill(skill);
		return skill;
	}

    /// <summary>
    /// DestroySkill runs at once, so the returned skill can no longer be found by id, but its
    /// object lives about five more seconds.
    /// </summary>
    public Skill CreateOneTimeSkill(string skillName, IAttackerControllable owner, int skillLvl = 1)
    {
        var skill = CreateSkill(skillName, owner);
        skill.Level = skillLvl;
        DestroySkill(skill);
        return skill;
    }

    public void DestroySkill(Skill skill)
    {
        if (skill == null)
        {
            return;
        }

        skills.Remove(skill.GlobalId);
        // The five-second delay keeps the object alive after it has been unregistered.
        GameObject.Destroy(skill.gameObject, 5.0f);
    }

    public void SetupSkillForGlobalId(int globalId, Skill skill)
    {
        skills[globalId] = skill;
    }

    public Skill GetSkill(int globalId)
    {
        // Hashtable returns null for an unknown key, so a missing id yields null rather than
        // throwing.
        return skills[globalId] as Skill;
    }

    public void RunSkill(SkillRunData skillRunData)
    {
        var skill = GetSkill(skillRunData.skillGlobalId);
        if (skill == null)
        {
            Debug.LogWarning("Unable to run skill " + skillRunData.skillGlobalId + " because it does not exists");
            return;
        }
        
        // Targeting types not listed here leave the skill inactive.
        switch (skill.TargetingType)
        {
            case Skill.TargetType.None:
                skill.Activate();
                break;
            case Skill.TargetType.Entity:
                skill.Activate(skillRunData.entityTarget);
                break;
            case Skill.TargetType.Pos:
                skill.Activate(skillRunData.positionData[0]);
                break;
            case Skill.TargetType.Line:
                skill.Activate(skillRunData.positionData[0], skillRunData.positionData[1]);
                break;
            case Skill.TargetType.Curve:
                skill.Activate(skillRunData.positionData);
                break;
        }
    }

    /// <summary>
    /// Clears the contents of the static tables; the tables themselves stay allocated for the next
    /// manager.
    /// </summary>
    protected override void OnDestroy()
    {
		if (BansheePossesions != null)
		{
			BansheePossesions.Clear();
		}

		if (OperatorBreachStacks != null)
		{
			OperatorBreachStacks.Clear();
		}

		if (ZoltanSpinningBullets != null)
		{
			ZoltanSpinningBullets.Clear();
		}

		if (ScriptableSkills.SuccubSkillSupport.emitters != null)
		{
			ScriptableSkills.SuccubSkillSupport.emitters.Clear();
		}

		if(Interpreter != null)
		{
			Interpreter = null;
		}

        base.OnDestroy();
    }
}
