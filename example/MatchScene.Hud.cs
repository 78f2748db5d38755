/*
 * Fills the match layout with its HUD elements and their controls, each created by Element as a
 * named child of the layout holding a dfPanel plus the HUD component. BuildHud reads both Layout
 * and Root, so both must be set before it runs. The battle log's non-public scroll fields are
 * assigned by reflection through SetField. The Describe methods turn the skill bar and the boosts
 * panel into short strings built from what those controls currently show.
 */
using System.Linq;
using System.Reflection;
using _GUI._Daikon.HUD;
using _GUI._Daikon.HUD.Item;
using _GUI._Daikon.Item;
using Assets._GUI._Daikon.HUD;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The match's HUD as its scene holds it: the player panel, respawn counter, skill bar (its
    /// icon buttons cast), target, stats, consumables and boosts panels (with the boost item
    /// prefab), quick message, score banner, results (clock and team counters), quit prompt with its
    /// button, battle log with its toggle, the in-match summary and the heroes' bar prefab; then the
    /// battle logger and the match's mode (a 30-second death match).
    /// </summary>
    public partial class MatchScene
    {
        public HUDPlayer Player;
        public HUDSkills Skills;
        public HUDResults Results;
        public HUDQuitGame Quit;
        public dfButton QuitButton;
        public HUDBattleLog BattleLog;

        private void BuildHud()
        {
            // The layout's GameObject is also the parent of the prefabs and helper objects that
            // are not HUD elements.
            GameObject layout = Layout.gameObject;
            Player = Element<HUDPlayer>("HUDPlayer");
            Player.avatar = BootScene.Control<dfTextureSprite>(Player, "Avatar");
            Player.HPProgressBar = BootScene.Control<dfProgressBar>(Player, "HP");
            Player.ManaProgressBar = BootScene.Control<dfProgressBar>(Player, "Mana");
            Player.barXP = BootScene.Control<dfRadialSprite>(Player, "XP");
            Player.hpText = BootScene.Control<dfLabel>(Player, "HPText");
            Player.manaText = BootScene.Control<dfLabel>(Player, "ManaText");
            Player.gold = BootScene.Control<dfLabel>(Player, "Gold");
            Player.level = BootScene.Control<dfLabel>(Player, "Level");
            Player.kills = BootScene.Control<dfLabel>(Player, "Kills");
            Player.deaths = BootScene.Control<dfLabel>(Player, "Deaths");
            // Gold, kills and deaths start out as "0", while the other player labels stay as
            // created.
            Player.gold.Text = Player.kills.Text = Player.deaths.Text = "0";
            Layout.HudPlayer = Player;

            Layout.HudRespawn = Element<HUDRespawn>("HUDRespawn");
            Layout.HudRespawn.counterLabel = BootScene.Control<dfLabel>(Layout.HudRespawn, "Counter");
            Layout.HudRespawn.shopButton = BootScene.Control<dfButton>(Layout.HudRespawn, "Shop");

            Layout.HUDSkills = Skills = Element<HUDSkills>("HUDSkills");
            // Builds four skill slots, Skill0 to Skill3, appended to Skills.items in that order;
            // DescribeSkillBar walks them in the same order.
            for (int i = 0; i < 4; i++)
            {
                SkillHUDItem item = BootScene.Child(Skills.gameObject, "Skill" + i).AddComponent<SkillHUDItem>();
                item.icon = BootScene.Control<dfTextureSprite>(item, "Icon");
                item.iconButton = BootScene.Control<dfButton>(item, "IconButton");
                item.level = BootScene.Control<dfLabel>(item, "Level");
                item.cooldown = BootScene.Control<dfRadialSprite>(item, "Cooldown");
                item.cooldownLabel = BootScene.Control<dfLabel>(item, "CooldownCount");
                item.oom = BootScene.Control<dfSprite>(item, "OOM");
                item.oomLabel = BootScene.Control<dfLabel>(item, "Mana");
                item.plus = BootScene.Control<dfButton>(item, "Plus");
                Skills.items.Add(item);
            }

            Layout.HudTarget = Element<HUDTarget>("HUDTarget");
            Layout.HUDStats = Element<HUDStats>("HUDStats");
            Layout.HudConsumables = Element<HUDConsumables>("HUDConsumables");
            Layout.BoostQueue = Element<HUDBoostQueue>("HUDBoostQueue");
            // The boost item template is inactive so it never shows itself; it sits under the
            // layout, not inside the boost queue panel.
            GameObject boostItem = BootScene.Child(layout, "BoostItemPrefab");
            boostItem.SetActive(false);
            Layout.BoostQueue.itemPrefab = boostItem.AddComponent<dfTextureSprite>();
            Layout.HUDQuickMessage = Element<HUDQuickMessage>("HUDQuickMessage");
            Layout.HUDQuickMessage.labelMessage = BootScene.Control<dfLabel>(Layout.HUDQuickMessage, "Message");
            Layout.HudScore = Element<HUDScore>("HUDScore");
            Layout.HudScore.victory = BootScene.Control<dfSprite>(Layout.HudScore, "Victory");
            Layout.HudScore.defeat = BootScene.Control<dfSprite>(Layout.HudScore, "Defeat");
            // The in-match summary is kept as a plain HUDElement, and its control is hidden from
            // the start.
            Layout.HUDSummary = Element<HUDElement>("HUDSummary");
            Layout.HUDSummary.Control.Hide();

            Results = Element<HUDResults>("HUDResults");
            Results.BackgroundSprite = BootScene.Control<dfSprite>(Results, "Background");
            Results.timeSpriteText = BootScene.Control<dfLabel>(Results, "Time");
            // The West labels feed the Blue fields and the East labels feed the Red fields.
            Results.labelScoreTeamBlue = BootScene.Control<dfLabel>(Results, "ScoreWest");
            Results.labelScoreTeamRed = BootScene.Control<dfLabel>(Results, "ScoreEast");
            Results.labelTicketsTeamBlue = BootScene.Control<dfLabel>(Results, "TicketsWest");
            Results.labelTicketsTeamRed = BootScene.Control<dfLabel>(Results, "TicketsEast");

            Quit = Element<HUDQuitGame>("HUDQuitGame");
            QuitButton = BootScene.Child(layout, "QuitButton").AddComponent<dfButton>();
            // The quit button sits under the layout, outside the quit prompt, and a click only
            // calls Show on the prompt.
            QuitButton.Click += (control, args) => Quit.Show();

            BattleLog = Element<HUDBattleLog>("HUDBattleLog");
            BattleLog.ToggleButton = BootScene.Control<dfButton>(BattleLog, "Toggle");
            BattleLog.ToggleButton.Click += (control, args) => BattleLog.ToggleConsole();
            BattleLog.ConsoleWindow = BootScene.Control<dfPanel>(BattleLog, "Console");
            // Lines is a scroll panel inside the console window and serves as its recycle scroll's
            // container. The inactive LinePrefab under the battle log carries both the
            // HUDBattleLogItem and the dfLabel that shows each message.
            var lines = BootScene.Control<dfScrollPanel>(BattleLog.ConsoleWindow, "Lines");
            var recycle = lines.gameObject.AddComponent<dfRecycleScroll>();
            recycle.Container = lines;
            recycle.ItemPrefab = BootScene.Child(BattleLog.gameObject, "LinePrefab");
            recycle.ItemPrefab.SetActive(false);
            HUDBattleLogItem line = recycle.ItemPrefab.AddComponent<HUDBattleLogItem>();
            line.messageLabel = recycle.ItemPrefab.AddComponent<dfLabel>();
            // scrollpanel and recycleScrollPanel must name non-public instance fields of
            // HUDBattleLog. GetField returns null for a name that does not match, so SetField then
            // throws a NullReferenceException.
            SetField(BattleLog, "scrollpanel", lines);
            SetField(BattleLog, "recycleScrollPanel", recycle);

            // The hero bar template is inactive. Its HeroHUDItem and GUIHeroProgressBar share the
            // template object, while the name and the level-and-boost labels are child objects.
            GameObject heroBar = BootScene.Child(layout, "HeroBarPrefab");
            heroBar.SetActive(false);
            Layout.HeroBarPrefab = heroBar.AddComponent<HeroHUDItem>();
            Layout.HeroBarPrefab.progressBar = heroBar.AddComponent<GUIHeroProgressBar>();
            Layout.HeroBarPrefab.playerName = BootScene.Child(heroBar, "Name").AddComponent<SpriteText>();
            Layout.HeroBarPrefab.levelAndBoost = BootScene.Child(heroBar, "LevelAndBoost").AddComponent<GUILevelAndBoost>();

            // Under the layout, after the log panel, so the panel goes first when the match is left.
            BattleLogger logger = BootScene.Child(layout, "BattleLogger").AddComponent<BattleLogger>();
            // All six logger colours have alpha 255, so they are fully opaque.
            logger.color_default = new Color32(230, 230, 230, 255);
            logger.color_time = new Color32(150, 150, 150, 255);
            logger.color_hit = new Color32(255, 60, 40, 255);
            logger.color_heal = new Color32(60, 220, 60, 255);
            logger.color_kill = new Color32(255, 160, 0, 255);
            logger.color_hpChange = new Color32(255, 230, 90, 255);

            // The mode object hangs off Root rather than the layout, with InGameSettings and
            // DeathMatchQuest on the same GameObject.
            GameObject mode = BootScene.Child(Root, "Mode");
            mode.AddComponent<InGameSettings>().gameMode = GameMode.DeathMatch;
            mode.AddComponent<DeathMatchQuest>().matchTime = 30f;
        }

        /// <summary>The skill bar as the player sees it: each skill's level and cooldown count (or ready).</summary>
        public string DescribeSkillBar()
        {
            // Slots whose Skill is null are skipped. A slot whose cooldown object is active shows
            // its count, otherwise it shows "ready": a skill named Fireball with level text "2"
            // and cooldown text "3" gives "Fireball 2 (3s)". Entries are joined with ", ".
            return string.Join(", ", Skills.items.Where(i => i.Skill != null).Select(i => i.Skill.SkillName + " " + i.level.Text
                + (i.cooldown.gameObject.activeSelf ? " (" + i.cooldownLabel.Text + "s)" : " ready")));
        }

        /// <summary>The boosts panel as the player sees it: the icon of each item.</summary>
        public string DescribeBoosts()
        {
            // Every child control of the boost queue is cast to dfTextureSprite, so a child of any
            // other type throws InvalidCastException. A sprite with no texture shows as "?",
            // otherwise as its texture's name.
            return string.Join(", ", Layout.BoostQueue.Control.Controls.Select(c => ((dfTextureSprite)c).Texture == null ? "?" : ((dfTextureSprite)c).Texture.name));
        }

        /// <summary>
        /// Adds the dfPanel and then the HUD component T to a new child of the layout, so Layout
        /// must already exist.
        /// </summary>
        private T Element<T>(string name) where T : HUDElement
        {
            GameObject go = BootScene.Child(Layout.gameObject, name);
            go.AddComponent<dfPanel>();
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Writes a field by reflection; with these flags only non-public instance fields are
        /// found, never public or static ones.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }
    }
}
