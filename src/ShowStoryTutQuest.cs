/*
 * Shows story text. It snaps the camera to the local hero, locks input and logs the text, and
 * after one second shows it on the HUD for lookAtTime minus one seconds. Then it unlocks input and
 * completes.
 */
using Assets._Manager;
using Assets.gui;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShowStoryTutQuest : Quest
{
	public float lookAtTime;

	[Multiline]
	public string storyText;

	public override QuestType QuestType
	{
		get { return QuestType.ShowStoryTut; }
	}

	protected override void OnStartQuest()
	{
		StartCoroutine(ShowStory());
	}

	private IEnumerator ShowStory()
	{
		CameraController.instance.LookAtPoint(PlayerManager.instance.LocalHero.Position);
		InputManager.instance.enabled = false;

		Debug.Log(storyText);

		yield return new WaitForSeconds(1.0f);
		PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(lookAtTime - 1.0f, storyText);

		yield return new WaitForSeconds(lookAtTime - 1.0f);

		InputManager.instance.enabled = true;
		CompleteQuest();
	}
}
