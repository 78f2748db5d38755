using Assets.game;

/// <summary>Starts the match's quests when the game starts and finds them by kind.</summary>
public class QuestManager : Singleton<QuestManager>
{
    private void Start()
    {
        Singleton<GameManager>.instance.onGameStartEvent += OnGameStart;
    }

    private void OnGameStart()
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
