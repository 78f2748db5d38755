using System;
using System.Linq;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Puts the spawns of skills on the map, as their data (an entity of the hero data) gives them: an
/// attacking spawn when it has a skill, else a simple one. A spawn lasts its skill's work time.
/// </summary>
public class SpawnManager : Singleton<SpawnManager>
{
    /// <summary>An empty spawnName takes the skill's first spawn.</summary>
    public void CreateSpawn(Skill skill, Vector3 position, string spawnName, Action<ISpawnControllable> onSpawn)
    {
        CreateSpawn(skill, position, position + skill.Sender.Trans.forward, Vector3.one, spawnName, onSpawn);
    }

    public void CreateSpawn(Skill skill, Vector3 position, Vector3 lookAt, Vector3 scale, string spawnName, Action<ISpawnControllable> onSpawn)
    {
        if (string.IsNullOrEmpty(spawnName))
        {
            spawnName = skill.UsedSpawns[0];
        }
        HeroInitValues values = Singleton<InitDataManager>.instance.Heroes.FirstOrDefault(h => h.entityName == spawnName);
        if (values == null)
        {
            Debug.LogError("No spawn named " + spawnName);
            return;
        }
        var go = new GameObject(spawnName);
        go.SetActive(false);
        go.transform.position = position;
        go.transform.LookAt(lookAt);
        go.transform.localScale = scale;
        Entity spawn;
        if (string.IsNullOrEmpty(values.skill1))
        {
            spawn = go.AddComponent<SimpleSpawn>();
            ((SimpleSpawn)spawn).SpawnOwner = skill.TrueSender;
            ((SimpleSpawn)spawn).Commands = skill.Data.commands;
            ((SimpleSpawn)spawn).LookAtPosition = lookAt;
        }
        else
        {
            spawn = go.AddComponent<AttackingSpawn>();
            ((AttackingSpawn)spawn).SpawnOwner = skill.TrueSender;
            ((AttackingSpawn)spawn).Commands = skill.Data.commands;
            ((AttackingSpawn)spawn).LookAtPosition = lookAt;
        }
        spawn.team = skill.Sender.EntityTeam;
        spawn.SetInitValues(values);
        go.SetActive(true);
        if (skill.WorkTime > 0f)
        {
            Destroy(go, skill.WorkTime);
        }
        if (onSpawn != null)
        {
            onSpawn((ISpawnControllable)spawn);
        }
    }
}
