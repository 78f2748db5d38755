namespace Assets._OutGame
{
	/// <summary>A hero's roles: casters use power, rangers fight from range, warriors in melee.</summary>
	public enum HeroStyle
	{
		Caster,
		Ranger,
		Warrior,
		RangerNCaster,
		WarriorNRanger,
		WarriorNCaster
	}
}
