using Assets.game;

/// <summary>
/// Starts the quests of the map when the game starts; each one waits for its required quests
/// and its start time.
/// </summary>
public class QuestManager : Singleton<QuestManager>
{
	protected override void Awake()
	{
		base.Awake();
		Singleton<GameManager>.instance.onGameStartEvent += StartQuests;
	}

	private void StartQuests()
	{
		foreach (Quest quest in FindObjectsOfType<Quest>())
		{
			quest.StartupQuest();
		}
	}

	public T GetQuest<T>() where T : Quest
	{
		return FindObjectOfType<T>();
	}
}
