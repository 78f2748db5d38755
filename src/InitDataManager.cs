/*
 * Loads the game's skills, heroes, items and avatar data once in Awake from JSON files under
 * Resources/Data, then marks the data as loaded. A missing array file gives an empty array and a
 * missing avatar file gives null, so lookups simply find nothing. The out-of-match heroes are
 * built from the hero definitions on first use. LoadLocalizationData changes the loaded hero
 * definitions and items in place through LanguageManager, so it must follow Awake.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Assets._OutGame;
using Assets.ResourceObjects.OutGame;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's definitions, read at start from the data files under Resources/Data.
/// </summary>
public class InitDataManager : PersistentSingleton<InitDataManager>
{
    public SkillData[] Skills = new SkillData[0];

    public HeroInitValues[] Heroes = new HeroInitValues[0];

    public EquipmentItem[] OutGameItems = new EquipmentItem[0];

    public AvatarData AvatarData;

    private List<Hero> _outGameHeroes;

    /// <summary>The heroes of the menus out of the match, one for each hero definition.</summary>
    public IEnumerable<Hero> OutGameHeroes
    {
        // Built once on first access; later changes to Heroes do not reach the list.
        get { return _outGameHeroes ?? (_outGameHeroes = Heroes.Select(values => new Hero(values)).ToList()); }
    }

    public bool DataLoaded { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Skills = Load<SkillData>("Data/Skills");
        Heroes = Load<HeroInitValues>("Data/Heroes");
        OutGameItems = Load<EquipmentItem>("Data/Items");
        TextAsset avatars = Resources.Load<TextAsset>("Data/Avatars");
        AvatarData = avatars == null ? null : JsonConvert.DeserializeObject<AvatarData>(avatars.text);
        // Set only after all files are read.
        DataLoaded = true;
    }

    private static T[] Load<T>(string path)
    {
        TextAsset file = Resources.Load<TextAsset>(path);
        return file == null ? new T[0] : JsonConvert.DeserializeObject<T[]>(file.text);
    }

    public EquipmentItem GetOutGameItem(string defId)
    {
        // null when no item has this DefId.
        return OutGameItems.FirstOrDefault(item => item.DefId == defId);
    }

    public SkillData GetSkillByName(string skillName)
    {
        // null when no skill has this name.
        return Skills.FirstOrDefault(skill => skill.skillName == skillName);
    }

    /// <summary>Puts the heroes' and their skills' texts in the loaded language.</summary>
    public void LoadLocalizationData()
    {
        // Heroes and items are changed in place; skills are not touched here.
        foreach (HeroInitValues hero in Heroes)
        {
            LanguageManager.LocalizeHeroInitValues(hero);
        }
        foreach (EquipmentItem item in OutGameItems)
        {
            LanguageManager.LocalizeOutGameItem(item);
        }
    }
}
