/*
 * Gives each hero on the local player's team, other than the local hero, an attack boost equal to
 * minus its own damage, then completes at once.
 */
using Assets;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets.gui;
using Assets.maps;
using Assets.utils;
using UnityEngine;

public class DecraseAlliesDmgTutQuest : Quest
{
	public override QuestType QuestType
	{
		get { return QuestType.DecraseAlliesDmgTut; }
	}

	protected override void OnStartQuest()
	{
		foreach (IHeroControllable allyHero in PlayerManager.instance.LocalPlayerTeam)
		{
			if (allyHero == null || allyHero.Id == PlayerManager.instance.LocalHero.Id) continue;

			// The amount is the negated current damage, so an ally with damage 40 gets a boost of
			// -40.
			EntityBoost eb = new EntityBoost(-allyHero.Damage, true, BoostType.Attack, 1000000, allyHero, null, "QuestDmgDecrase", -1, 1);

			allyHero.Controller.HandleEntityBoost(eb);
		}

		CompleteQuest();
	}
}
