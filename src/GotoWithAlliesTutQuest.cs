/*
 * Runs the goto tutorial and also sends the first alliesCount heroes of the local team, in team
 * order, toward the same target.
 */
using System.Linq;
using Assets.Online.__Quest;
using Assets._Client;
using Assets._Manager;
using UnityEngine;

public class GotoWithAlliesTutQuest : GotoTutQuest
{
	public int alliesCount = 1;

	public override QuestType QuestType
	{
		get { return QuestType.GotoWithAlliesTut; }
	}

	protected override void OnStartQuest()
	{
		base.OnStartQuest();
		IHeroControllable[] alliesToActivate = PlayerManager.instance.LocalPlayerTeam.ToArray();
		// The team list can hold the local hero, and it is not skipped here.
		for (int i = 0; i < alliesCount; i++)
		{
			IHeroControllable allyHero = alliesToActivate[i];
			allyHero.MoveTargetPosition = target.position;
		}
	}
}
