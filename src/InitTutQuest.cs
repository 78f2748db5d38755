/*
 * Clears the local hero's life regeneration stats at the start of the tutorial, then completes
 * right away.
 */
using Assets;
using Assets.Online.__Quest;
using Assets._Manager;

public class InitTutQuest : Quest
{
	public override QuestType QuestType
	{
		get { return QuestType.InitTut; }
	}

	protected override void OnStartQuest()
	{
		IHeroControllable hero = PlayerManager.instance.LocalHero;
		hero.LocalEntity.ClearLifeRegenStats();

		CompleteQuest();
	}
}
