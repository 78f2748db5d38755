/*
 * Makes the enemy hero nearest to the local hero cast a given skill at the local hero, and
 * completes the quest in the same call without waiting for the hit.
 */
using Assets.Online.__Quest;
using Assets.PrefabScripts;
using Assets._Client;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using UnityEngine;
using Assets.gui;

public class KillPlayerBySkillTutQuest : Quest
{
	public int skillId;

	public override QuestType QuestType
	{
		get { return QuestType.KillPlayerBySkillTut; }
	}

	protected override void OnStartQuest()
	{

		IHeroControllable localHero = PlayerManager.instance.LocalHero;

		IHeroControllable enemyHero = null;
		// Only enemies within 1000 units (squared 1000000) can be picked. If none is found, an
		// error is logged and no skill is cast.
		float minSqrDistance = 1000000;
		foreach (IHeroControllable ehero in PlayerManager.instance.LocalPlayerEnemyTeam)
		{
			if (ehero == null) continue;

			float sqrMagnitude = (ehero.Position - localHero.Position).sqrMagnitude;
			if (sqrMagnitude < minSqrDistance)
			{
				enemyHero = ehero;
				minSqrDistance = sqrMagnitude;
			}
		}

		if (enemyHero == null)
		{
			Debug.LogError("No Enemy hero");
		}
		else
		{
			Skill s = enemyHero.GetSkill(skillId);
			// The skill is set to level 1 before casting, whatever level it had before.
			s.Level = 1;
			// The kill comes from this handler, not from the skill's own damage: the hit of 10000
			// lands when the bullet explodes, once.
			BulletPosEvent onExplode = null;
			onExplode = (Vector3 pos) =>
			{
				s.onCurrentBulletExplode -= onExplode;
				localHero.Controller.HandleHit(10000, enemyHero, s, false);
			};
			s.onCurrentBulletExplode += onExplode;

			SkillParams skillParams = new SkillParams();
			// The cast is aimed from the enemy's position at the local hero's current position.
			skillParams.targetEntity = localHero;
			skillParams.endPosition = localHero.Position;
			skillParams.startPosition = enemyHero.Position;

			enemyHero.UseSkill(s, skillParams, true);
		}

		CompleteQuest();
	}
}
