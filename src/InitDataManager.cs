using System.Linq;
using Assets._Manager;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's definitions, read at start from the data files under Resources/Data.
/// </summary>
public class InitDataManager : PersistentSingleton<InitDataManager>
{
    public SkillData[] Skills = new SkillData[0];

    public HeroInitValues[] Heroes = new HeroInitValues[0];

    public AvatarData AvatarData;

    public bool DataLoaded { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Skills = Load<SkillData>("Data/Skills");
        Heroes = Load<HeroInitValues>("Data/Heroes");
        TextAsset avatars = Resources.Load<TextAsset>("Data/Avatars");
        AvatarData = avatars == null ? null : JsonConvert.DeserializeObject<AvatarData>(avatars.text);
        DataLoaded = true;
    }

    private static T[] Load<T>(string path)
    {
        TextAsset file = Resources.Load<TextAsset>(path);
        return file == null ? new T[0] : JsonConvert.DeserializeObject<T[]>(file.text);
    }

    public SkillData GetSkillByName(string skillName)
    {
        return Skills.FirstOrDefault(skill => skill.skillName == skillName);
    }

    /// <summary>Puts the heroes' and their skills' texts in the loaded language.</summary>
    public void LoadLocalizationData()
    {
        foreach (HeroInitValues hero in Heroes)
        {
            LanguageManager.LocalizeHeroInitValues(hero);
        }
    }
}
