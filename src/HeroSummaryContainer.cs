/*
 * Plain data holder for one hero's summary: icon, level, names, kill, death and assist counts,
 * slot, team and three slot icons.
 */
using System;
using Assets._Client;
using UnityEngine;

public class HeroSummaryContainer {
    public string Icon;
    public Int32 Lvl;
    public string EntityName;
    public string PlayerName;
    public Int32 Kills;
    public Int32 Deaths;
    public Int32 Assists;
    public int slot;
    public Team EntityTeam;

    public Texture2D defenseSlotIcon;
    public Texture2D damageSlotIcon;
    public Texture2D powerSlotIcon;
}
