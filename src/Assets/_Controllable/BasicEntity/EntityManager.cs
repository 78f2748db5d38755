using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>
    /// Numbers the entities of the match and finds them by id or kind; creates the heroes and keeps
    /// their score when one dies (a hero's killer gains 100 experience per level of its victim).
    /// </summary>
    public class EntityManager : Singleton<EntityManager>
    {
        private readonly Dictionary<int, Entity> _entities = new Dictionary<int, Entity>();
        private int _lastId;

        /// <summary>Raised with the victim and its killer (null when nothing killed it).</summary>
        public event Action<IEntityControllable, IAttackerControllable> onEntityDeath;

        public event Action<IEntityControllable, IAttackerControllable, IEnumerable<HitInfo>> NotifyAboutDeathCallback;

        public event Action<IHeroControllable> ScoreChangeCallback;

        public IEnumerable<Entity> Entities { get { return _entities.Values.Where(e => e != null); } }

        public int Register(Entity entity)
        {
            _entities[++_lastId] = entity;
            return _lastId;
        }

        public Entity GetEntity(int id)
        {
            Entity entity;
            return _entities.TryGetValue(id, out entity) && entity != null ? entity : null;
        }

        /// <summary>MOBA: the units that fight on the map, heroes and minions.</summary>
        public ICollection<Entity> GetEntitiesOfType(EType type)
        {
            return Entities.Where(e => e.EntityType == type || (type == EType.MOBA && (e.EntityType == EType.Hero || e.EntityType == EType.Minion))).ToList();
        }

        /// <summary>A hero as its prefab holds it (a model with a weapon), set up from its data.</summary>
        public Hero CreateHero(HeroInitValues values, Team team, Vector3 position)
        {
            var go = new GameObject(values.entityName);
            go.SetActive(false);
            go.transform.position = position;
            var model = new GameObject("Model");
            model.transform.parent = go.transform;
            var weapon = new GameObject("Weapon");
            weapon.transform.parent = model.transform;
            var main = go.AddComponent<MainRendererComponent>();
            main.mainRenderer = model.AddComponent<SkinnedMeshRenderer>();
            main.mainRenderer.material = new Material(Shader.Find("Hero"));
            main.otherImportant = new[] { weapon };
            Hero hero = go.AddComponent<Hero>();
            hero.team = team;
            hero.SpawnPoint = position;
            hero.SetInitValues(values);
            hero.Icon = new Texture2D(128, 128, TextureFormat.RGB24, false) { name = values.entityName };
            go.SetActive(true);
            return hero;
        }

        /// <summary>A hero's death counts for its killer (a spawn's owner) and those who assisted.</summary>
        internal void NotifyDeath(Entity victim, IAttackerControllable killer, List<IHeroControllable> assisters)
        {
            if (victim.IsHero)
            {
                ((Hero)victim).Score.Deaths++;
                var spawn = killer as ISpawnControllable;
                var killerHero = (spawn != null ? spawn.SpawnOwner : killer) as IHeroControllable;
                if (killerHero != null)
                {
                    killerHero.Score.Kills++;
                    ((Hero)killerHero.LocalEntity).AddExperience(100f * victim.Lvl);
                }
                foreach (IHeroControllable assister in assisters.Where(h => h != killerHero))
                {
                    assister.Score.Assists++;
                }
                if (ScoreChangeCallback != null)
                {
                    foreach (IHeroControllable hero in assisters.Union(new[] { (IHeroControllable)victim, killerHero }).Where(h => h != null))
                    {
                        ScoreChangeCallback(hero);
                    }
                }
            }
            else
            {
                Destroy(victim.gameObject, victim.deadHidingStart);
            }
            if (onEntityDeath != null)
            {
                onEntityDeath(victim, killer);
            }
            if (NotifyAboutDeathCallback != null)
            {
                NotifyAboutDeathCallback(victim, killer, assisters.Select(h => new HitInfo { Attacker = h }).ToList());
            }
        }
    }
}
