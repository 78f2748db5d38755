/*
 * The counts start from tickets in Awake, so changing that field after Awake has no effect. Deaths
 * count only after OnStartQuest subscribes to the entity manager. Each hero death lowers the
 * victim team's count and raises that team's drop event. When either count reaches zero, the
 * handler unsubscribes and ends the game with the other team as winner.
 */
using System;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets.game;

/// <summary>
/// Conquest: each team starts with tickets and drops one at each death of one of its heroes; the
/// first team without tickets loses.
/// </summary>
public class TicketCaptureQuest : Quest
{
    public int tickets = 10;

    public event Action OnWestTeamTicketDrop;
    public event Action OnEastTeamTicketDrop;

    public int WestTicketsCount { get; private set; }
    public int EastTicketsCount { get; private set; }

    public override QuestType QuestType
    {
        get { return QuestType.TicketCapture; }
    }

    private void Awake()
    {
        WestTicketsCount = EastTicketsCount = tickets;
    }

    protected override void OnStartQuest()
    {
        Singleton<EntityManager>.instance.onEntityDeath += OnEntityDeath;
    }

    private void OnEntityDeath(IEntityControllable victim, IAttackerControllable killer)
    {
        if (victim.EntityType != EType.Hero)
        {
            return;
        }
        // Any team that is not West is treated as East, both here and in the decrement below.
        Action drop = victim.EntityTeam == Team.West ? OnWestTeamTicketDrop : OnEastTeamTicketDrop;
        if (victim.EntityTeam == Team.West)
        {
            WestTicketsCount--;
        }
        else
        {
            EastTicketsCount--;
        }
        if (drop != null)
        {
            drop();
        }
        // Uses <= so a count that has already gone below zero still ends the game.
        if (WestTicketsCount <= 0 || EastTicketsCount <= 0)
        {
            // Unsubscribing first keeps later deaths from lowering the counts or calling EndGame
            // again.
            Singleton<EntityManager>.instance.onEntityDeath -= OnEntityDeath;
            Singleton<GameManager>.instance.EndGame(WestTicketsCount <= 0 ? Team.East : Team.West);
        }
    }
}
