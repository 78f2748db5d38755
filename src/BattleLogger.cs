/*
 * Turns combat events of a match into color-tagged text lines, keeps each line in a static history
 * and forwards it to the HUD battle log panel. Start subscribes once to the GameManager start, end
 * and quit events. Game start calls AddEventHandlers, which subscribes to every entity and stores
 * an undo action for each subscription in removeHandlers. Game end, quit or OnDestroy runs those
 * actions and clears the list. Each Log_ method checks its own switch and builds text from the
 * format constants and color helpers. LogMessage then checks the global switch, stores the line
 * with the match time, and passes the line without the time to HudBattleLog, which HUDBattleLog
 * registers itself as when it starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets._Client;
using Assets._Controllable;
using Assets.game;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;

public class BattleLogger : Singleton<BattleLogger>
{
    /// <summary>
    /// Time prefix, then the message; used only for LogHistory entries.
    /// </summary>
    const string logConstructionFormat = "{0} {1}";

    /// <summary>
    /// Minutes, seconds and milliseconds, zero-padded; for example 65.25 s gives "[01:05.250]".
    /// </summary>
    const string formatLogTime = "[{0:D2}:{1:D2}.{2:D3}]";
    /// <summary>
    /// Each of r, g, b is printed as two hex digits; for example (255, 0, 16) and "x" give "[color
    /// #FF0010]x[/color]".
    /// </summary>
    const string formatLogColor = "[color #{0:X2}{1:X2}{2:X2}]{3}[/color]";
    /// <summary>
    /// Entity name, then character name in parentheses; non-hero entities repeat the entity name in
    /// both places.
    /// </summary>
    const string formatLog_PlayerName = "{0} ({1})";
    const string formatLog_hit = "{0} hits {1} for {2} damage {3}.";
    const string formatLog_hitWithSkill = "{0} hits {1} with {2} for {3} damage {4}.";
    const string formatLog_heal = "{0} heals {1} with {2} for {3} hp {4}.";
    const string formatLog_healSelf = "{0} heals self with {1} for {2} hp {3}.";
    const string formatLog_dmg = "{0:F0}";
    const string formatLog_hpChange = "({0:F0} -> {1:F0})";
    const string formatLog_spawn = "{0} spawned.";
    const string formatLog_death = "{0} died.";
    const string formatLog_levelUp = "{0} level up.";
    const string formatLog_kill = "{0} killed by {1}.";
    const string formatLog_boostRecieve = "{0} gain {1} boost.";
    const string formatLog_boostRemove = "{0} loses {1} boost.";
    const string formatLog_usedItem = "{0} uses {1}.";


	public _GUI._Daikon.HUD.HUDBattleLog HudBattleLog;

	/// <summary>
	/// Static, so the chosen visibility is kept even when no panel is registered, and is applied
	/// later when one registers.
	/// </summary>
	static bool displayBattleLog = false;

    public static List<string> LogHistory = new List<string>();

	/// <summary>
	/// The setter always stores the value, but it only shows or hides the panel if HudBattleLog is
	/// already set; HUDBattleLog.Start assigns the property to itself so the stored value reaches
	/// the panel.
	/// </summary>
	public static bool DisplayBattleLog
	{
		get { return displayBattleLog; }
		set {
			displayBattleLog = value;

			if(Singleton<BattleLogger>.instance.HudBattleLog != null)
			{
				if(value)
					Singleton<BattleLogger>.instance.HudBattleLog.DisplayLog();
				else
					Singleton<BattleLogger>.instance.HudBattleLog.HideLog();
			}
		}
	}


    [Header("Global switch")]
    public bool b_printLog = true;

    [Header("Local switches")]
    public bool b_logHits = true;
    public bool b_logHeals = true;
    public bool b_logBoostsRecieve = true;
    public bool b_logBoostsRemove = true;
    public bool b_logSpawns = true;
    public bool b_logDeaths = true;
    public bool b_logLevelUps = true;
    public bool b_logKills = true;

    [Header("Colors")]
    public Color32 color_default;
    public Color32 color_time;
    public Color32 color_hit;
    public Color32 color_heal;
    public Color32 color_kill;
    public Color32 color_hpChange;

    /// <summary>
    /// Each entry undoes the subscriptions made for one entity, or for the death callback.
    /// RemoveEventHandler runs the entries and then clears them, so no entry runs twice.
    /// </summary>
    readonly List<System.Action> removeHandlers = new List<System.Action>();

    void Start()
    {
        AddGameManagerEvents();
    }

    /// <summary>
    /// Both game end and game quit lead to the same cleanup path.
    /// </summary>
    void AddGameManagerEvents()
    {
        GameManager.instance.onGameStartEvent += OnGameStart;
        GameManager.instance.onGameEndEvent += OnGameEnd;
        GameManager.instance.onGameQuit += OnGameEnd;
    }

    /// <summary>
    /// Removes the match subscriptions, so entities and EntityManager stop holding delegates that
    /// point into this destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveEventHandler();
    }

    void OnGameStart()
    {
        AddEventHandlers();
    }

    /// <summary>
    /// Adapts the end event's (team, time) signature to the parameterless cleanup; both arguments
    /// are ignored.
    /// </summary>
    void OnGameEnd(Team t, float time)
    {
        OnGameEnd();
    }

    void OnGameEnd()
    {
        RemoveEventHandler();
    }


    /// <summary>
    /// Listens to the entities of the match at its start: hits, supports and boosts of each,
    /// spawns, deaths and level-ups of the heroes, and the kills.
    /// </summary>
    void AddEventHandlers()
	{
        foreach (Entity sender in EntityManager.instance.Entities)
        {
            EntityController controller = sender.Controller;
            // The lambdas are kept in locals so the removal action below can unsubscribe these
            // exact delegate instances; a newly written lambda would not match and would stay
            // subscribed.
            System.Action<float, IAttackerControllable, Skill> hit = (damage, attacker, skill) => Log_Hit(sender, damage, attacker, skill);
            System.Action<float, IAttackerControllable, Skill> support = (damage, supporter, skill) => Log_Support(sender, damage, supporter, skill);
            System.Action<EntityBoost> boostReceive = boost => Log_BoostReceive(sender, boost);
            System.Action<EntityBoost> boostRemove = boost => Log_BoostRemove(sender, boost);
            controller.onHandleHit += hit;
            controller.onHandleSupport += support;
            controller.onBoostRecieve += boostReceive;
            controller.onBoostRemove += boostRemove;
            // Spawn, death and level-up lines are only subscribed for heroes.
            if (sender.IsHero)
            {
                sender.onRespawn += Log_HeroSpawn;
                sender.onDeath += Log_HeroDeath;
                sender.AddOnLevelUpDelegate(Log_HeroLevelUp);
            }
            removeHandlers.Add(() =>
            {
                controller.onHandleHit -= hit;
                controller.onHandleSupport -= support;
                controller.onBoostRecieve -= boostReceive;
                controller.onBoostRemove -= boostRemove;
                // Runs for non-heroes too; removing a delegate that was never added from a C#
                // event does nothing.
                sender.onRespawn -= Log_HeroSpawn;
                sender.onDeath -= Log_HeroDeath;
                sender.RemoveOnLevelUpDelegate(Log_HeroLevelUp);
            });
        }
        // A death without a killer has its line from Log_HeroDeath.
        EntityManager entities = EntityManager.instance;
        // Wraps the kill logger so that deaths with a null attacker produce no kill line.
        System.Action<IEntityControllable, IAttackerControllable, IEnumerable<HitInfo>> killed = (target, attacker, assisters) =>
        {
            if (attacker != null)
                Log_HeroKilled(target, attacker, assisters);
        };
        entities.NotifyAboutDeathCallback += killed;
        removeHandlers.Add(() => entities.NotifyAboutDeathCallback -= killed);
    }

	void RemoveEventHandler()
	{
        foreach (System.Action remove in removeHandlers)
        {
            remove();
        }
        removeHandlers.Clear();
    }

    void Log_Hit(IEntityControllable sender, float damage, IAttackerControllable attacker, Skill skill)
    {
        if (!b_logHits)
            return;

        // Rounding happens before the zero test, so hits below 0.5 are dropped; for example 0.4
        // becomes 0 and is skipped, while 12.6 is logged as 13.
        damage = Mathf.Round(damage);
        if (Mathf.Approximately(damage, 0))
            return; // 0 = nothing change after events. in this case, don't log as this would spam combat log with 0s

        // The current Life is shown as the value before the hit; for example Life 100 and damage
        // 13 give "(100 -> 87)".
        float hpBefore = sender.Life;

        string senderName = GetIEntityControllableName(sender);
        string attackerName = GetIAttackerControllableName(attacker);

        string log;
        // Skill is tested by its Unity implicit bool conversion, so a null skill gives the plain
        // hit line without a skill name.
        if (skill)
            log = string.Format(formatLog_hitWithSkill, ColorForText(attackerName), ColorForText(senderName), ColorForText(skill.LocalizedSkillName), ColorForDamage(damage), ColorForHPChange(hpBefore, hpBefore - damage));
        else
            log = string.Format(formatLog_hit, ColorForText(attackerName), ColorForText(senderName), ColorForDamage(damage), ColorForHPChange(hpBefore, hpBefore - damage));

        LogMessage(log);
    }

    void Log_Support(IEntityControllable sender, float damage, IAttackerControllable supporter, Skill skill)
    {
        if (!b_logHeals)
            return;

        // Supports that come with no skill are never logged.
        if (!skill)
        {
            return;
        }

        damage = Mathf.Round(damage);
        if (Mathf.Approximately(damage, 0))
            return; // 0 = nothing change after events. in this case, don't log as this would spam combat log with 0s

        float hpBefore = sender.Life;

        string senderName = GetIEntityControllableName(sender);
        string attackerName = GetIAttackerControllableName(supporter);

        string log;

        // Reference comparison: when the supporter is the target, the shorter self-heal line is
        // used. The heal is added to Life, so 50 plus 20 gives "(50 -> 70)".
        if (sender == supporter)
        {
            log = string.Format(formatLog_healSelf, ColorForText(attackerName), ColorForText(skill.LocalizedSkillName), ColorForHeal(damage), ColorForHPChange(hpBefore, hpBefore + damage));
        }
        else
        {
            log = string.Format(formatLog_heal, ColorForText(attackerName), ColorForText(senderName), ColorForText(skill.LocalizedSkillName), ColorForHeal(damage), ColorForHPChange(hpBefore, hpBefore + damage));
        }
        LogMessage(log);
    }

    void Log_BoostReceive(IEntityControllable sender, EntityBoost boost)
    {
        if (!b_logBoostsRecieve)
            return;
        if (boost.Equals(null))
            return;
        // Only boosts whose skill has type SelfSupport are logged; a missing skill is skipped as
        // well.
        if (!boost.Skill || boost.Skill.Type != SkillType.SelfSupport)
            return;
        string senderName = GetIEntityControllableName(sender);

        string log = string.Format(formatLog_boostRecieve, ColorForText(senderName), ColorForText(boost.Skill.SkillName));

        LogMessage(log);

    }

    void Log_BoostRemove(IEntityControllable sender, EntityBoost boost)
    {
        if (!b_logBoostsRemove)
            return;
        if (boost.Equals(null))
            return;
        if (!boost.Skill || boost.Skill.Type != SkillType.SelfSupport)
            return;

        string senderName = GetIEntityControllableName(sender);

        string log = string.Format(formatLog_boostRemove, ColorForText(senderName), ColorForText(boost.Skill.SkillName));

        LogMessage(log);
    }

    void Log_HeroSpawn(IEntityControllable sender)
    {
        if (!b_logSpawns)
            return;

        string senderName = GetIEntityControllableName(sender);

        string log = string.Format(formatLog_spawn, ColorForText(senderName));

        LogMessage(log);
    }

    void Log_HeroDeath(IEntityControllable sender)
    {
        if (!b_logDeaths)
            return;

        string senderName = GetIEntityControllableName(sender);

        string log = string.Format(formatLog_death, ColorForText(senderName));

        LogMessage(log);
    }

    void Log_HeroLevelUp(IEntityControllable sender)
    {
        if (!b_logLevelUps)
            return;

        string senderName = GetIEntityControllableName(sender);

        string log = string.Format(formatLog_levelUp, ColorForText(senderName));

        LogMessage(log);
    }

    void Log_HeroKilled(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
    {
        if (!b_logKills)
            return;

        string targetName = GetIEntityControllableName(target);
        string attackerName = GetIAttackerControllableName(attacker);

        string log = string.Format(formatLog_kill, ColorForText(targetName), ColorForText(attackerName));
        // The finished kill line is wrapped once more in color_kill, so the names' own color tags
        // end up nested inside it.
        log = ColorForText(log, color_kill);
        LogMessage(log);
    }

    /// <summary>
    /// A hero gives "EntityName (CharacterName)"; any other entity gives "EntityName (EntityName)".
    /// </summary>
    static string GetIEntityControllableName(IEntityControllable entity)
    {
        if (entity is IHeroControllable)
        {
            return string.Format(formatLog_PlayerName, entity.EntityName, (entity as IHeroControllable).CharacterName);
        }

        return string.Format(formatLog_PlayerName, entity.EntityName, entity.EntityName);
    }
    static string GetIAttackerControllableName(IAttackerControllable attacker) 
    {
        if (attacker is IHeroControllable)
        {
            return string.Format(formatLog_PlayerName, attacker.EntityName, (attacker as IHeroControllable).CharacterName);
        }

        return string.Format(formatLog_PlayerName, attacker.EntityName, attacker.EntityName);
    }

    /// <summary>The history keeps each line after its match time; the HUD panel shows the line.</summary>
    void LogMessage(string log)
    {
        // The global switch is only checked here, after each Log_ method has already built its
        // text.
        if (!b_printLog)
            return;

        // The history entry carries the time prefix; the panel below receives the line without it.
        LogHistory.Add(string.Format(logConstructionFormat, GetTime(), log));
        if (HudBattleLog != null)
        {
            HudBattleLog.AddMessage(log);
        }
    }

    string GetTime()
    {
        // Returns the uncolored "[null]" when there is no GameManager or no current
        // InGameSettings.
        if (!GameManager.instance || InGameSettings.currentInstance == null)
            return "[null]";

        // Hours are folded into the minutes field; for example 3725.5 s is 1 h 2 min 5.5 s and
        // prints as "[62:05.500]".
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(GameManager.instance.GameCurrentGuiTime);

        string formattedTime = ColorForText(string.Format(formatLogTime, timeSpan.Minutes + timeSpan.Hours * 60, timeSpan.Seconds, timeSpan.Milliseconds), color_time);
        return formattedTime;
    }

    /// <summary>
    /// Texts longer than three characters get a color derived from their first three characters, so
    /// the same name always gets the same color. Shorter texts use color_default.
    /// </summary>
    string ColorForText(string text)
    {
        if (text.Length > 3)
        {
            // The char code times 23 is cast to byte, which keeps the low 8 bits; for example 'A'
            // is 65, 65 × 23 = 1495, and 1495 mod 256 = 215.
            byte r = (byte)(text[0] * 23);
            byte g = (byte)(text[1] * 23);
            byte b = (byte)(text[2] * 23);

            return string.Format(formatLogColor, r, g, b, text);
        }
        else
        {
            return ColorForText(text, color_default);
        }
    }

    string ColorForText(string text, Color32 c)
    {
        return string.Format(formatLogColor, c.r, c.g, c.b, text);
    }

    /// <summary>
    /// Format F0 prints no decimals, so any fraction left in the value is rounded when printed.
    /// </summary>
    string ColorForDamage(float dmg)
    {
        return ColorForText(string.Format(formatLog_dmg, dmg), color_hit);
    }
    string ColorForHeal(float heal)
    {
        return ColorForText(string.Format(formatLog_dmg, heal), color_heal);
    }
    string ColorForHPChange(float hpBefore, float hpAfter)
    {
        return ColorForText(string.Format(formatLog_hpChange, hpBefore, hpAfter), color_hpChange);
    }


    /// <summary>
    /// Joins every history entry with a blank line after each one. The builder starts with room for
    /// 3,200,000 characters, so long logs do not force repeated buffer growth.
    /// </summary>
    public string GetLog()
    {
        StringBuilder sb = new StringBuilder(3200 * 1000);

        foreach (string log in LogHistory)
        {
            sb.AppendLine(log).AppendLine();
        }

        return sb.ToString();
    }
}
