/// <summary>The kinds of quests.</summary>
public enum QuestType
{
    NONE,
    SynchroRespawn,
    TicketCapture,
    DeathMatch
}
