/*
 * Makes the player watch a capture point. It sets the point's capture time, locks input, frees the
 * camera on the point and shows a message for that time. It completes when the point's last
 * capturing team becomes the local hero's team.
 */
using UnityEngine;
using Assets.gui;
using Assets.utils.observable;
using Assets._Client;
using Assets._Controller.Dispatcher;
using Assets._Manager;

public class LeverTutQuest : Quest
{
	public ConquestPoint lever;
	public float leverCaptureTime = 10;
	[Multiline]
	public string message;

	public override QuestType QuestType
	{
		get { return QuestType.LeverTut; }
	}


	protected override void OnStartQuest()
	{
		// Without a lever the quest completes at once, so quests waiting on it still start.
		if (lever == null)
		{
			CompleteQuest();
			Debug.LogWarning("NULL Lever");
			return;
		}

		CameraController.instance.freeCamera = true;
		CameraController.instance.LookAtPoint(lever.Position);
		InputManager.instance.enabled = false;
		lever.maxCaptureTime = leverCaptureTime;
		PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(lever.maxCaptureTime, message);
		lever.onLastCaptureTeamChange += OnConquestCapture;
	}

	private void OnConquestCapture(Team before, Team after)
	{
		if (after == PlayerManager.instance.LocalHero.EntityTeam)
		{
			lever.onLastCaptureTeamChange -= OnConquestCapture;
			InputManager.instance.enabled = true;
			CameraController.instance.freeCamera = false;

			CompleteQuest();
		}
	}
}
