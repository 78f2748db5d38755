/*
 * Guides the local hero to a target point. It may turn on a restricted area, spawns a path viewer
 * from the hero to the target, and repeats a HUD message every tenth of a second until the hero is
 * close enough. Then it may order a move onto the target, removes the path and the area, and
 * completes.
 */
using UnityEngine;
using System.Collections;
using _Daikon.gui;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets.gui;

public class GotoTutQuest : Quest
{
	public Transform target;
	public PathViewer pathViewerPrefab;
	public RestrictedArea restricedArea;

	[Multiline]
	public string message;

	/// <summary>
	/// This is compared with a squared distance, so 3 means about 1.73 units.
	/// </summary>
	public float activeSqrRange = 3.0f;
	public bool forceMoveTo = true;

	private PathViewer pathViewer;

	public override QuestType QuestType
	{
		get { return QuestType.GotoTut; }
	}

	protected override void OnStartQuest()
	{
		if (restricedArea)
		{
			restricedArea.enabled = true;
		}

		StartCoroutine(StartCapture());
	}

	private IEnumerator StartCapture()
	{

		pathViewer = (PathViewer)Instantiate(pathViewerPrefab);

		pathViewer.waypoints.Add(PlayerManager.instance.LocalHero.Position);
		pathViewer.waypoints.Add(target.position);
		pathViewer.Reset();

		while ((PlayerManager.instance.LocalHero.Position - target.position).sqrMagnitude > activeSqrRange)
		{
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(0.5f, message);
			yield return new WaitForSeconds(0.1f);
			pathViewer.waypoints[0] = PlayerManager.instance.LocalHero.Position;
		}

		if (forceMoveTo)
		{
			PlayerManager.InputDispatcher.MoveToPositionOnMap(target.position);
		}

		Destroy(pathViewer.gameObject);


		if (restricedArea)
		{
			restricedArea.enabled = false;
		}

		CompleteQuest();
	}
}
