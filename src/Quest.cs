/*
 * Base class for quests. StartupQuest starts a quest at once when it has no prerequisites;
 * otherwise it listens for each required quest to complete and starts once all are done. Starting
 * waits startTime seconds, raises onQuestStart, then runs the subclass's OnStartQuest.
 * CompleteQuest marks the quest done, raises onQuestComplete and destroys the component.
 */
using System;
using Assets;
using Assets._Client;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class QuestReward
{
	public float teamGold;
	public int teamExp;
}

public class Quest : MonoBehaviour
{
	public float startTime;
	public Quest[] requiredQuests;

	public virtual QuestType QuestType
	{
		get { return QuestType.NONE; }
	}

	public virtual event Action<Quest> onQuestComplete;

	public event Action<Quest> onQuestStart;

	public void StartupQuest()
	{
		if (requiredQuests == null || requiredQuests.Length == 0)
		{
			StartCoroutine(StartQuest());
		}
		else
		{
			foreach (Quest q in requiredQuests)
			{
				q.onQuestComplete += OnReqQuestComplete;
			}
		}
	}

	public void CompleteQuest()
	{
		IsQuestCompleted = true;

		if (onQuestComplete != null)
		{
			onQuestComplete(this);
		}
		Destroy(this);
	}

	public bool IsQuestCompleted { get; private set; }

	public void OnReqQuestComplete(Quest q)
	{
		foreach (Quest rq in requiredQuests)
		{
			// Null entries count as done.
			if (rq != null && !rq.IsQuestCompleted) return;
		}

		StartCoroutine(StartQuest());
	}

	private IEnumerator StartQuest()
	{
		yield return new WaitForSeconds(startTime);
		if (onQuestStart != null)
		{
			onQuestStart(this);
		}
		OnStartQuest();
	}

	protected virtual void OnStartQuest()
	{

	}
}
