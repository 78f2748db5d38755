using Assets._Controllable.BasicEntity;

/// <summary>A spawn that attacks the enemies coming in range with its skill.</summary>
public class AttackingSpawn : Attacker, IAttackingSpawnControllable
{
    private string _skillName;

    public IEntityControllable SpawnOwner { get; set; }

    /// <summary>The script commands of the skill that put it on the map.</summary>
    public string[] Commands { get; set; }

    public UnityEngine.Vector3 LookAtPosition { get; set; }

    public Skill Skill { get; private set; }

    protected override void Awake()
    {
        entityType = EType.Spawn;
        aggroRange = attackRange;
        base.Awake();
        Skill = SkillManager.CreateSkill(_skillName, this);
        Skill.transform.parent = transform;
        Skill.PostInitialize();
    }

    public override void SetInitValues(HeroInitValues values)
    {
        base.SetInitValues(values);
        _skillName = values.skill1;
    }

    protected override void Attack(IEntityControllable target)
    {
        Skill.Activate(target);
    }
}
