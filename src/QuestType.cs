/// <summary>The kind of a quest of a map.</summary>
public enum QuestType
{
	NONE,
	InitTut,
	ShowStoryTut,
	InterfaceBasicsTut,
	GotoTut,
	GotoWithAlliesTut,
	DecraseAlliesDmgTut,
	LookAtEnemyHeroTut,
	LeverTut,
	KillPlayerBySkillTut,
	PowerUps,
	SynchroRespawn,
	TicketCapture,
	DeathMatch
}
