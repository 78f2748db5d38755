/*
 * Scores a timed death match by team from EntityManager's death events. On start it listens for
 * deaths and schedules EndMatch after matchTime seconds. A hero's death with a West or East killer
 * adds killPoints to that team and raises the team's event. EndMatch stops listening and gives
 * GameManager the leading team, or Team.None on equal points.
 */
using System;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets.game;

/// <summary>
/// Death match: each hero killed gives its killer's team killPoints; after matchTime seconds the
/// team with more points wins (equal points: no winner).
/// </summary>
public class DeathMatchQuest : Quest
{
    public int killPoints = 1;
    public float matchTime = 300f;

    public event Action onWestTeamKillPointsGet;
    public event Action onEastTeamKillPointsGet;

    public int WestTeamKillPointsCount { get; private set; }
    public int EastTeamKillPointsCount { get; private set; }

    public override QuestType QuestType
    {
        get { return QuestType.DeathMatch; }
    }

    protected override void OnStartQuest()
    {
        Singleton<EntityManager>.instance.onEntityDeath += OnEntityDeath;
        // Invoke finds EndMatch by name, so renaming that method leaves the match without an end.
        Invoke("EndMatch", matchTime);
    }

    private void OnEntityDeath(IEntityControllable victim, IAttackerControllable killer)
    {
        // Deaths of non-heroes and deaths without a killer score nothing.
        if (victim.EntityType != EType.Hero || killer == null)
        {
            return;
        }
        // Killers of any team other than West or East score nothing.
        if (killer.EntityTeam == Team.West)
        {
            WestTeamKillPointsCount += killPoints;
            if (onWestTeamKillPointsGet != null)
            {
                onWestTeamKillPointsGet();
            }
        }
        else if (killer.EntityTeam == Team.East)
        {
            EastTeamKillPointsCount += killPoints;
            if (onEastTeamKillPointsGet != null)
            {
                onEastTeamKillPointsGet();
            }
        }
    }

    private void EndMatch()
    {
        // Unsubscribed first, so deaths after the end are not counted.
        Singleton<EntityManager>.instance.onEntityDeath -= OnEntityDeath;
        int lead = WestTeamKillPointsCount - EastTeamKillPointsCount;
        // West 5 and East 3 give lead 2 and West wins; 4 and 4 give lead 0 and Team.None.
        Singleton<GameManager>.instance.EndGame(lead > 0 ? Team.West : lead < 0 ? Team.East : Team.None);
    }
}
