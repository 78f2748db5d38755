using System;
using System.Collections.Generic;
using _Daikon.gui;
using Assets._Client;
using Assets.gui;
using Assets.maps;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The tutorial map's objects as its scene holds them, on top of the match scene: the steps
    /// (quests) in their order, each requiring the one before; the area the walk keeps to, the walk's
    /// path viewer, the lever at the walk's end and the place the enemies are shown at. Its enemies
    /// are played by the steps, not by the AI.
    /// </summary>
    public class TutorialMap
    {
        public static readonly Vector3 Lever = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 EnemiesShownAt = new Vector3(6f, 0f, 0f);

        public GameObject Root;
        public RestrictedArea Area;
        public ConquestPoint LeverPoint;
        public readonly List<Quest> Steps = new List<Quest>();

        public static TutorialMap Build(MatchScene match)
        {
            var map = new TutorialMap();
            match.Game.enemiesControlledByAI = false;
            MapManager.instance.LastLoadedMap = new Map { name = "Tutorial", gameMode = GameMode.ConquestPoint };
            map.Root = new GameObject("Tutorial");
            map.Root.SetActive(false);

            map.LeverPoint = Place(map.Root, "Lever", Lever).AddComponent<ConquestPoint>();
            Transform shownAt = Place(map.Root, "EnemiesShownAt", EnemiesShownAt).transform;
            var viewer = BootScene.Child(map.Root, "PathViewer").AddComponent<PathViewer>();
            map.Area = BootScene.Child(map.Root, "Area").AddComponent<RestrictedArea>();
            map.Area.enabled = false;
            map.Area.areaPoints = new List<Transform>();
            foreach (Vector3 corner in new[] { new Vector3(-14f, 0f, -4f), new Vector3(4f, 0f, -4f), new Vector3(4f, 0f, 4f), new Vector3(-14f, 0f, 4f) })
            {
                map.Area.areaPoints.Add(Place(map.Area.gameObject, "Point", corner).transform);
            }
            map.Area.areaWallMat = new Material(Shader.Find("AreaWall"));
            map.Area.areaCeilMat = new Material(Shader.Find("AreaCeil"));

            map.Step<InitTutQuest>(null);
            map.Step<ShowStoryTutQuest>(q => { q.lookAtTime = 4f; q.storyText = "The East marches on the pass. Hold its lever!"; });
            map.Step<InterfaceBasicsTutQuest>(q => q.selections = new[] { new GUITutorialSelection { hudElementName = "HUDQuickMessage", text = "Your orders show here.", selectionTime = 1f } });
            map.Step<GotoTutQuest>(q => { q.target = map.LeverPoint.transform; q.pathViewerPrefab = viewer; q.restricedArea = map.Area; q.message = "Walk to the lever."; });
            map.Step<DecraseAlliesDmgTutQuest>(null);
            map.Step<LeverTutQuest>(q => { q.lever = map.LeverPoint; q.leverCaptureTime = 3f; q.message = "Hold the lever until it is yours."; });
            map.Step<LookAtEnemyHeroTutQuest>(q => { q.lookAtTime = 3f; q.teleportTo = shownAt; q.countOfEnemies = 2; q.message = "Enemies! They come to take it back."; });
            map.Step<KillPlayerBySkillTutQuest>(q => q.skillId = 0);
            map.Root.SetActive(true);
            return map;
        }

        private static GameObject Place(GameObject parent, string name, Vector3 position)
        {
            GameObject go = BootScene.Child(parent, name);
            go.transform.position = position;
            return go;
        }

        /// <summary>The next step, which requires the one before.</summary>
        private void Step<T>(Action<T> setup) where T : Quest
        {
            T quest = BootScene.Child(Root, typeof(T).Name).AddComponent<T>();
            quest.requiredQuests = Steps.Count > 0 ? new[] { Steps[Steps.Count - 1] } : new Quest[0];
            setup?.Invoke(quest);
            Steps.Add(quest);
        }
    }
}
