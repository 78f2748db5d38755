using _GUI._Daikon.Layout;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets.game;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The match scene as the engine would load it: the HUD (MatchScene.Hud.cs), the match's
    /// managers (the skill manager with its skill prefab, the game manager with the bases' spawn
    /// points, the quest manager), its mode (a death match) and the west base's vendor, with their
    /// serialized fields set before they wake.
    /// </summary>
    public partial class MatchScene
    {
        public static readonly Vector3 WestBase = new Vector3(-10f, 0f, 0f);
        public static readonly Vector3 EastBase = new Vector3(10f, 0f, 0f);

        public GameObject Root;
        public GameManager Game;
        public VendorEntity Vendor;
        public ChannelingHUDItem Channeling;
        public UIGameLayout Layout;

        public _GUI._Daikon.HUD.HUDQuickMessage QuickMessage => Layout.HUDQuickMessage;

        public static MatchScene Build(string localHeroName = null)
        {
            var scene = new MatchScene();
            scene.Root = new GameObject("Match");
            scene.Root.SetActive(false);
            GameObject layout = BootScene.Child(scene.Root, "GameLayout");
            GameObject bar = BootScene.Child(layout, "ChannelingHUDItem");
            bar.AddComponent<dfPanel>();
            scene.Channeling = bar.AddComponent<ChannelingHUDItem>();
            scene.Channeling.ProgressBar = BootScene.Child(bar, "Progress").AddComponent<dfProgressBar>();
            scene.Channeling.TimeLabel = BootScene.Child(bar, "Time").AddComponent<dfLabel>();
            scene.Channeling.SkillTextureSprite = BootScene.Child(bar, "Icon").AddComponent<dfTextureSprite>();
            scene.Layout = layout.AddComponent<UIGameLayout>();
            scene.Layout.ChannelingHUDItem = scene.Channeling;
            scene.BuildHud();
            BootScene.Child(layout, "HUDToggleCamera").AddComponent<_GUI._Daikon.HUD.HUDToggleCamera>();

            foreach (var manager in new[] { typeof(EntityManager), typeof(NetworkManager), typeof(PlayerManager), typeof(SkillManager), typeof(EffectManager), typeof(SpawnManager), typeof(AudioManager), typeof(CameraController), typeof(QualityManager), typeof(QuestManager) })
            {
                // The boot scene's network manager lives on through the level load.
                if (Object.FindObjectOfType(manager) == null)
                {
                    BootScene.Child(scene.Root, manager.Name).AddComponent(manager);
                }
            }
            scene.Root.GetComponentInChildren<SkillManager>(true).skillPrefab = BootScene.Child(scene.Root, "SkillPrefab").AddComponent<Skill>();

            scene.Game = BootScene.Child(scene.Root, "GameManager").AddComponent<GameManager>();
            if (localHeroName != null)
            {
                GameManager.localHeroName = localHeroName;
            }
            scene.Game.westSpawnPoint = WestBase;
            scene.Game.eastSpawnPoint = EastBase;

            scene.Vendor = BootScene.Child(scene.Root, "Vendor").AddComponent<VendorEntity>();
            scene.Vendor.team = Team.West;
            scene.Vendor.transform.position = WestBase + Vector3.back * 3f;

            scene.Root.SetActive(true);
            return scene;
        }
    }
}
