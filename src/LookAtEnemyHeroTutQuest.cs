/*
 * Places the first countOfEnemies enemy heroes in a row starting at a marker. It teleports them if
 * allowed and sets that spot as their move target either way. Then it may pan the camera to the
 * last one placed, with a message for lookAtTime seconds, before returning to the local hero.
 */
using System.Linq;
using Assets.Online.__Quest;
using Assets.gui;
using Assets._Manager;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LookAtEnemyHeroTutQuest : Quest
{
	public float lookAtTime;

	public Transform teleportTo;

	[Multiline]
	public string message;

	public int countOfEnemies = 1;

	public bool allowTeleport = true;

	public override QuestType QuestType
	{
		get { return QuestType.LookAtEnemyHeroTut; }
	}


	protected override void OnStartQuest()
	{
		StartCoroutine(StartLooking());
	}

	private IEnumerator StartLooking()
	{
		IHeroControllable enemyHero = null;

		IHeroControllable[] enemies = PlayerManager.instance.LocalPlayerEnemyTeam.ToArray();

		for (int i = 0; i < countOfEnemies; i++)
		{
			enemyHero = enemies[i];

			// Each enemy is offset along its own forward direction by i diameters. With radius
			// 0.5, the third one (i = 2) sits 2 units ahead of the marker.
			Vector3 targetPos = teleportTo.position + enemyHero.Trans.forward * i * enemyHero.Radius * 2;

			if (allowTeleport)
			{
				enemyHero.Position = targetPos;
			}

			enemyHero.MoveTargetPosition = targetPos;
		}

		if (lookAtTime > 0)
		{
			CameraController.instance.freeCamera = true;
			CameraController.instance.SmoothLookAtPoint(enemyHero.Position);
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(lookAtTime, message);

			yield return new WaitForSeconds(lookAtTime);

			CameraController.instance.freeCamera = false;
			CameraController.instance.SmoothLookAtPoint(PlayerManager.instance.LocalHero.Position);
		}

		CompleteQuest();
	}
}
