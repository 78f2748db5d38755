/*
 * Checks how LanguageManager resolves text, loads language files and picks fonts by booting the
 * scene through the engine loop and asserting on the static state it leaves behind. Every test
 * starts from Boot, which resets the loop, the in-process server, the data URL, offline mode and
 * LanguageManager's private loaded flags before it builds a fresh BootScene, so no test sees a
 * load from an earlier one. Boot's optional callback runs after the scene is built but before the
 * first 0.1 s of frames. Tests use it to seed the prefs cache, switch offline mode or point the
 * data URL elsewhere. Dispose restores the URL, offline mode and the LanguageLoaded event after
 * each test, because all three are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets._Common;
using Assets._Manager;
using Assets._Others.Tools;
using Assets.ResourceObjects;
using Assets.ResourceObjects.OutGame;
using Example;
using Galmetec.ServerEngine.Client.Model;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// Read once, when the class is first used and before any test changes the static URL, so
        /// that Boot and Dispose can put the shipped data location back.
        /// </summary>
        private static readonly string ShippedData = UpdateManager.baseDataUrl;

        /// <summary>
        /// xUnit creates one instance per test and calls this after the test. Clearing
        /// LanguageLoaded drops any handlers the test added, so counts in later tests start from
        /// zero.
        /// </summary>
        public void Dispose()
        {
            UpdateManager.baseDataUrl = ShippedData;
            NetworkManager.isOfflineMode = false;
            LanguageManager.LanguageLoaded = null;
        }

        // A fresh process: no cache, shipped data online, the load flags of the last boot cleared.
        private static BootScene Boot(Action<BootScene> beforeStart = null)
        {
            EngineLoop.Reset();
            GameServer.Reset();
            UpdateManager.baseDataUrl = ShippedData;
            NetworkManager.isOfflineMode = false;
            // These private static flags outlive scene builds. If they were not cleared through
            // reflection, the next boot would treat the files as already loaded and skip the load
            // under test. If a name no longer matches, GetField returns null and the SetValue call
            // throws.
            foreach (string flag in new[] { "_isLanguageFileLoaded", "_isCharactersLanguageFileLoaded", "_isItemsLanguageFileLoaded" })
            {
                typeof(LanguageManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
            // The callback runs between Build and the first frames, so the settings it makes are
            // in place when the language load starts.
            BootScene scene = BootScene.Build();
            beforeStart?.Invoke(scene);
            EngineLoop.Run(0.1f);
            return scene;
        }

        [Fact]
        public void TextByKeyComesFromTheLoadedFileThenTheBuiltInEnglishThenTheKeyName()
        {
            BootScene scene = Boot();

            // With nothing cached and the data online, the shipped English file is loaded and
            // offers EN and RU.
            Assert.True(LanguageManager.IsFilesLoaded());
            Assert.Equal(dfLanguageCode.EN, scene.Language.LanguageCode);
            Assert.Equal(new[] { "EN", "RU" }, scene.Language.availableLanguages);
            Assert.Equal("Connecting...", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING));
            Assert.Equal("OK", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_BUTTON_OK));
            // LocalizationKey.None yields its own key name, "None", the last fallback after the
            // file and the built-in English.
            Assert.Equal("None", LanguageManager.GetLocalizedString(LocalizationKey.None));

            scene.Login.textFieldUsernameMobile.Text = "Aria";
            scene.Login.buttonOK.DoClick();
            // The popup that opens after clicking OK shows the same text that the key lookup
            // returned.
            Assert.Equal("Connecting...", scene.Popup.Text.Text);
        }

        [Fact]
        public void TextByStringIsTheKeyWithoutALanguageAndNullForAnUnknownKey()
        {
            Boot();
            Assert.Equal("Do you really want to leave the arena?", LanguageManager.GetLocalizedString("POPUP_DO_YOU_WANT_TO_QUIT"));
            Assert.Equal("This room is full!", LanguageManager.GetLocalizedString("POPUP_ROOM_FULL"));
            // The string overload returns null for a key the file lacks. The enum overload always
            // has a fallback.
            Assert.Null(LanguageManager.GetLocalizedString("NoSuchText"));

            // Setting LoadLanguages to false before the first frame leaves the code at None while
            // IsFilesLoaded still reports true. In that state the string overload hands back the
            // key itself, but the enum overload still gives English.
            BootScene scene = Boot(s => s.Language.LoadLanguages = false);
            Assert.Equal(dfLanguageCode.None, scene.Language.LanguageCode);
            Assert.True(LanguageManager.IsFilesLoaded());
            Assert.Equal("POPUP_ROOM_FULL", LanguageManager.GetLocalizedString("POPUP_ROOM_FULL"));
            Assert.Equal("This room is full!", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_ROOM_FULL));
        }

        [Fact]
        public void BootLoadsTheChosenLanguageAndUsesTheCacheWhenOffline()
        {
            // The forced language pref is read at boot. The fetched RU file is then kept in the
            // prefs cache under "RU.csv".
            Boot(s => PlayerPrefs.SetString("ForcedLanguage", "RU"));
            Assert.Equal("Подключение к игровому серверу...", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING));
            Assert.Contains("Подключение", GalmetecPrefs.GetString("RU.csv"));

            // Whether offline mode is on or the data URL cannot be reached, boot is expected to
            // use the cached EN.csv. CommonLocalizationText then holds that cached text starting
            // with its header row.
            foreach (bool offlineMode in new[] { true, false })
            {
                BootScene scene = Boot(s =>
                {
                    GalmetecPrefs.SetString("EN.csv", "KEY,EN\nPOPUP_CONNECTING,Cached text\n");
                    NetworkManager.isOfflineMode = offlineMode;
                    UpdateManager.baseDataUrl = "file:///nonexistent/";
                });
                Assert.True(LanguageManager.IsFilesLoaded());
                Assert.StartsWith("KEY,EN", scene.Language.CommonLocalizationText);
                Assert.Equal("Cached text", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING));
            }
        }

        [Fact]
        public void ForcedLoadSwitchesEveryManagerAndTellsOnceAllReportedAlsoFromTheCache()
        {
            BootScene scene = Boot();
            // A second dfLanguageManager on a HUD child checks that a forced load switches every
            // manager, while LanguageLoaded fires once per completed load.
            BootScene.Child(scene.Root, "HUD").AddComponent<dfLanguageManager>();
            int loaded = 0;
            LanguageManager.LanguageLoaded += () => loaded++;
            // The shipped file is too short to be taken; it is not asked for again.
            scene.Language.LoadLanguage(true, dfLanguageCode.RU);
            EngineLoop.Run(0.1f);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "Data", "languages6", "RU.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // One real row plus 3000 padding rows make the file long enough to be accepted. The
            // path under the temp folder mirrors Data/languages6/RU.csv, which the loader
            // requests.
            File.WriteAllText(file, "KEY,RU\nPOPUP_CONNECTING,Подключение\n" + string.Concat(Enumerable.Range(0, 3000).Select(i => "PAD" + i + ",padding padding padding padding\n")));
            // AbsoluteUri turns the folder into a file URI. The trailing slash keeps the relative
            // data path appended beneath it rather than replacing the last segment.
            UpdateManager.baseDataUrl = new Uri(dir + "/").AbsoluteUri;
            EngineLoop.Run(0.1f);
            // Changing the URL and running frames starts nothing, so the earlier refused load is
            // not retried. Only the explicit call below loads again.
            Assert.Equal(0, loaded);
            scene.Language.LoadLanguage(true, dfLanguageCode.RU);
            EngineLoop.Run(0.1f);
            Assert.Equal(1, loaded);
            Assert.Equal(dfLanguageCode.RU, scene.Language.LanguageCode);
            Assert.Equal("Подключение", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING));

            Directory.Delete(dir, true);
            // With the folder deleted the fetch fails, yet the load still completes and raises the
            // event, using the RU text cached by the previous successful load.
            scene.Language.LoadLanguage(true, dfLanguageCode.RU);
            EngineLoop.Run(0.1f);
            Assert.Equal(2, loaded);
            Assert.Equal("Подключение", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING));
        }

        [Fact]
        public void FontForALanguageIsTheAtlasFontOfThatLanguageAndStyle()
        {
            BootScene scene = Boot();
            // Adds a font to a new named child. The names combine area, style and a language
            // suffix, and EU serves as the base.
            dfFont Font(string name) => BootScene.Child(scene.Root, name).AddComponent<dfFont>();
            dfFont baseFont = Font("Menu-Title-EU");
            dfFont russian = Font("Menu-Title-RU");
            // The Russian body font comes first, so a match has to compare style as well as
            // language.
            scene.MenuLayout.MenuFonts.AddRange(new[] { Font("Menu-Body-RU"), russian, baseFont });

            // RU from the base font gives the RU Title font, not the Body one. DE from the Russian
            // font gives back the EU base. An atlas other than MenuAtlas returns the given font
            // unchanged.
            Assert.Same(russian, LanguageManager.GetFontForLanguage(baseFont, "MenuAtlas", dfLanguageCode.RU));
            Assert.Same(baseFont, LanguageManager.GetFontForLanguage(russian, "MenuAtlas", dfLanguageCode.DE));
            Assert.Same(baseFont, LanguageManager.GetFontForLanguage(baseFont, "OtherAtlas", dfLanguageCode.RU));
        }

        [Fact]
        public void HeroItemAndModifierTextsComeFromTheLoadedKeys()
        {
            var skill = new SkillData { skillName = "Slash" };
            skill.customization.Add(new CustomizationElement { description = "SlashWider" });
            // All four skill slots name the one skill, so a single SkillData is enough.
            var hero = new HeroInitValues { entityName = "Aria", isUsedInGame = true, skill1 = "Slash", skill2 = "Slash", skill3 = "Slash", skill4 = "Slash" };
            Boot(s =>
            {
                // Keys are the id plus a suffix: HeroName and HeroDescription, Skill and
                // SkillDescription, OutGameItemName and OutGameItemDescription, and InGameItemName
                // and InGameDescription. Item types, tiers and modifiers use the bare enum name or
                // id.
                GalmetecPrefs.SetString("EN.csv", "KEY,EN\nAriaHeroName,Aria the Swift\nAriaHeroDescription,A duelist\nSlashSkill,Slash!\n" +
                    "SlashSkillDescription,Cuts $0 foes\nSlashWider,Wider arc\nSwordOutGameItemName,Steel Sword\nSwordOutGameItemDescription,Sharp\n" +
                    "Weapon,Weapon type\nTier2,Epic tier\nPotionInGameItemName,Potion of Life\nPotionInGameDescription,Heals\nFireDmg,Fire damage\n");
                // Offline mode keeps boot on this cached file. The data arrays are set before the
                // first frames, so the texts are filled in during the load.
                NetworkManager.isOfflineMode = true;
                InitDataManager.instance.Skills = new[] { skill };
                InitDataManager.instance.Heroes = new[] { hero };
            });

            Assert.Equal(new[] { "Aria the Swift", "A duelist" }, new[] { hero.LocalizedEntityName, hero.LocalizedDescription });
            // The $0 placeholder in the skill description is kept as written. Filling it is
            // ParseDescription's job.
            Assert.Equal(new[] { "Slash!", "Cuts $0 foes", "Wider arc" }, new[] { skill.LocalizedSkillName, skill.LocalizedDescription, skill.customization[0].LocalizedDescription });

            var item = new EquipmentItem { DefId = "Sword", ItemType = EquipmentItemType.Weapon, ProficiencyTier = EquipmentItemProficiencyTier.Tier2 };
            LanguageManager.LocalizeOutGameItem(item);
            Assert.Equal(new[] { "Steel Sword", "Sharp", "Weapon type", "Epic tier" }, new[] { item.LocalizedItemName, item.LocalizedDescription, item.LocalizedItemType, item.LocalizedProficiencyTier });
            // For in-game items the texts go into Name and Description, looked up from the Id
            // string.
            var potion = new Assets._Inventory.New.Item { Id = new Id("Potion") };
            LanguageManager.LocalizeInGameItem(potion);
            Assert.Equal(new[] { "Potion of Life", "Heals" }, new[] { potion.Name, potion.Description });
            var modifier = new EquipmentItemModifier { ModifierDefId = "FireDmg" };
            LanguageManager.LocalizeItemsModifiers(modifier);
            Assert.Equal("Fire damage", modifier.Name);
        }

        [Fact]
        public void DescriptionPlaceholdersAreFilledFromTheListAndSplitInOrder()
        {
            Boot();
            var texts = new DescriptionList();
            texts.Descriptions.AddRange(new[] { "40", "3" });

            // Each $n is replaced by entry n of Descriptions, so $0 appears as 40 twice.
            // SplitDescription returns the placeholders in order of occurrence, repeats included.
            Assert.Equal("Deals 40 damage, stuns 3 s; 40 again", LanguageManager.ParseDescription("Deals $0 damage, stuns $1 s; $0 again", texts));
            Assert.Equal(new[] { "$0", "$1", "$0" }, LanguageManager.SplitDescription("Deals $0 damage, stuns $1 s; $0 again"));
        }
    }
}
