/*
 * Walks the player through HUD elements with input off. It centers the camera on the local hero,
 * then for each selection it shows the text, finds a matching HUD element, pulses its scale and
 * waits. Input comes back and the quest completes after the last selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _GUI._Daikon.HUD;
using Assets._Manager;
using Assets.gui;
using UnityEngine;

public class InterfaceBasicsTutQuest : Quest
{
	public GUITutorialSelection[] selections;

	public override QuestType QuestType
	{
		get { return QuestType.InterfaceBasicsTut; }
	}

	protected override void OnStartQuest()
	{
		StartCoroutine(ShowTutorial());
	}

	private IEnumerator ShowTutorial()
	{

		CameraController.instance.SmoothLookAtPoint(PlayerManager.instance.LocalHero.Position);
		InputManager.instance.enabled = false;

		yield return new WaitForSeconds(1.0f);

		HUDElement[] hudElements = (HUDElement[])FindObjectsOfType(typeof(HUDElement));
		foreach (var selection in selections)
		{
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(selection.selectionTime, selection.text);
			HUDElement elementToSelect = null;

			// If several element names contain the text, the last match wins.
			for (int i = 0; i < hudElements.Length; i++)
			{
				if (hudElements[i].name.Contains(selection.hudElementName))
				{
					elementToSelect = hudElements[i];
				}
			}

			if (elementToSelect == null)
			{
				Debug.LogError("Not found " + selection.hudElementName);
			}
			else
			{
				// Twenty 0.1 s steps alternate +0.5 and -0.5, so after two seconds the scale is
				// back where it started.
				for (int i = 0; i < 20; i++)
				{
					yield return new WaitForSeconds(0.1f);
					elementToSelect.transform.localScale = elementToSelect.transform.localScale + ((i % 2 == 0) ? new Vector3(0.5f, 0.5f, 0.5f) : new Vector3(-0.5f, -0.5f, -0.5f));
				}
			}


			yield return new WaitForSeconds(selection.selectionTime);

		}

		InputManager.instance.enabled = true;
		CompleteQuest();
	}
}
