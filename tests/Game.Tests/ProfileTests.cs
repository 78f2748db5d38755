/*
 * Checks the profile's hero grid (paging by twelve, role filters, pad navigation, locked heroes
 * leading to the shop) and two account widgets, the stats row and the reagent label. Grid tests
 * log in through EquipmentTests.LogIn. Some tests replace InitDataManager's hero list before
 * clicking the profile button, so the grid opens with that list. Cards counts only visible items,
 * so hidden cards left from another page or filter are ignored.
 */
using System.Linq;
using _GUI._Daikon.Menu.Champion;
using Assets._GUI._Daikon.Menu.Account;
using Assets._Manager;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The profile's hero grid (the new profile owns Troll, Dryad and IceMage) and the account's rows.</summary>
    public class ProfileTests
    {
        private static string[] Cards(BootScene scene)
        {
            // Hero ids of the visible cards, in grid order.
            return scene.ProfileMenu.ProfileCharacterListItems.Where(c => c.GetComponent<dfControl>().IsVisible).Select(c => c.OutGameHero.HeroDefId).ToArray();
        }

        [Fact]
        public void TheHeroGridIsFilteredByRoleAndPagedByTwelve()
        {
            BootScene scene = EquipmentTests.LogIn();
            InitDataManager data = PersistentSingleton<InitDataManager>.instance;
            // Adds copies of the first seven heroes with a "2" suffix and the same style. That
            // makes 14 heroes, one more than fits on a page of twelve, so a second page of two
            // appears.
            data.Heroes = data.Heroes.Concat(data.Heroes.Take(7).Select(h => new HeroInitValues { entityName = h.entityName + "2", isUsedInGame = true, style = h.style })).ToArray();
            scene.ProfileButton.DoClick();
            PageChanger pages = scene.ProfileMenu.PagesChanger;

            Assert.Equal(new[] { "Troll", "Swordsman", "Dryad", "IceMage", "RavenWitch", "Dwarf", "Shifter", "Troll2", "Swordsman2", "Dryad2", "IceMage2", "RavenWitch2" }, Cards(scene));
            Assert.False(pages.previousButton.IsVisible);
            pages.nextButton.DoClick();
            Assert.Equal(new[] { "Dwarf2", "Shifter2" }, Cards(scene));
            Assert.True(pages.previousButton.IsVisible && !pages.nextButton.IsVisible);
            // Right after the click the page is still turning and previous is not interactive, so
            // the next click changes nothing.
            Assert.True(pages.IsTurningPage && !pages.previousButton.IsInteractive);
            pages.previousButton.DoClick();
            Assert.Equal(new[] { "Dwarf2", "Shifter2" }, Cards(scene));
            // After 0.6 s the turn has finished and the button works again.
            EngineLoop.Run(0.6f);
            Assert.True(pages.previousButton.IsInteractive && !pages.IsTurningPage);

            scene.ProfileMenu.filterPanel.rightFilter.DoClick();
            // The copies keep their originals' style, so each role filter includes them next to
            // the originals.
            Assert.Equal(new[] { "Troll", "Swordsman", "Dwarf", "Shifter", "Troll2", "Swordsman2", "Dwarf2", "Shifter2" }, Cards(scene));
            scene.ProfileMenu.filterPanel.leftFilter.DoClick();
            // This filter gives exactly twelve cards, so there is no next page.
            Assert.Equal(12, Cards(scene).Length);
            Assert.DoesNotContain("Dryad", Cards(scene));
            Assert.False(pages.nextButton.IsVisible);
            scene.ProfileMenu.filterPanel.SetNextFilter();
            Assert.Equal(new[] { "Dryad", "RavenWitch", "Dwarf", "Dryad2", "RavenWitch2", "Dwarf2" }, Cards(scene));
        }

        [Fact]
        public void OnThePadARoleWithNoHeroesLeavesTheShouldersToTurnToTheNextRole()
        {
            BootScene scene = EquipmentTests.LogIn();
            InitDataManager data = PersistentSingleton<InitDataManager>.instance;
            // Only Troll and Swordsman remain, so the role preset through middleFilter has no
            // cards.
            data.Heroes = data.Heroes.Take(2).ToArray();
            InputManager.InputType = InputType.Pad;
            scene.ProfileMenu.filterPanel.middleFilter.IsChecked = true;
            scene.ProfileButton.DoClick();
            EngineLoop.Frame();
            Assert.Empty(Cards(scene));

            // Pad buttons are key codes counted from JoystickButton0. RB moves on to the next
            // role, which has both heroes.
            Input.SetKeyDown(KeyCode.JoystickButton0 + (int)PadController.ControllerButtons.RB);
            EngineLoop.Run(0.1f);
            Assert.Equal(new[] { "Troll", "Swordsman" }, Cards(scene));
            // Focus moves to the first card, so the pad can navigate the grid at once.
            Assert.Same(scene.ProfileMenu.ProfileCharacterListItems[0].GetComponent<dfControl>(), dfGUIManager.ActiveControl);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AHeroThePlayerLacksOffersTheShopOnThatHero()
        {
            BootScene scene = EquipmentTests.LogIn();
            scene.ProfileButton.DoClick();
            // Index 1 is Swordsman, which the new profile does not own, so its lock mark shows.
            ProfileCharacterListItem swordsman = scene.ProfileMenu.ProfileCharacterListItems[1];
            Assert.True(swordsman.lockMark.IsVisible);

            swordsman.characterButton.DoMouseDown();
            Assert.Equal("You need to unlock characters to access them.", scene.Popup.Text.Text);
            Assert.True(scene.ProfileMenu.IsVisible);
            // The second popup button opens the shop on that hero in place of the profile; Back
            // brings the profile back.
            scene.Popup.Buttons[1].DoClick();

            Assert.True(scene.Shop.IsVisible);
            Assert.False(scene.ProfileMenu.IsVisible);
            Assert.Equal("Swordsman", scene.Shop.HeroLabel.Text);
            scene.Navigation.BackButton.DoMouseDown();
            Assert.True(scene.ProfileMenu.IsVisible);
        }

        [Fact]
        public void AnAccountStatsRowNamesItsValueAndLeadsDotsToItOnHigherQuality()
        {
            EngineLoop.Reset();
            GameObject go = new GameObject("Row");
            UIAccountStatsItem row = go.AddComponent<UIAccountStatsItem>();
            row.nameLabel = BootScene.Child(go, "Name").AddComponent<dfLabel>();
            row.valueLabel = BootScene.Child(go, "Value").AddComponent<dfLabel>();
            // With the labels at x 10 and x 200, the name label's width is checked at 182.
            row.nameLabel.RelativePosition = new Vector3(10, 0);
            row.valueLabel.RelativePosition = new Vector3(200, 0);

            // The map name goes into the stats text, and the value is formatted with the given
            // pattern.
            row.SetName(LocalizationKey.ACCOUNT_STATS_TOTAL_MATCHES_IN_MAP, "Valley");
            row.SetValue(12, "{0} games");
            Assert.Equal("Total Matches in Valley:", row.nameLabel.Text);
            Assert.Equal("12 games", row.valueLabel.Text);
            Assert.Equal(182, row.nameLabel.Width);

            // On high quality the name is padded with dots to 100 characters, leading toward the
            // value. A null value gives an empty label.
            Singleton<QualityManager>.instance.GameQuality = QualityManager.Quality.High;
            row.SetName(LocalizationKey.ACCOUNT_STATS_TOTAL_WINS);
            row.SetValue(null);
            Assert.Equal("Total Wins:".PadRight(100, '.'), row.nameLabel.Text);
            Assert.Equal("", row.valueLabel.Text);
        }

        [Fact]
        public void AReagentShowsAGainWithAPlusAndNothingForZero()
        {
            EngineLoop.Reset();
            GameObject go = new GameObject("Reagent");
            go.AddComponent<dfPanel>();
            UIReagent reagent = go.AddComponent<UIReagent>();
            reagent.LabelValue = BootScene.Child(go, "Value").AddComponent<dfLabel>();

            // A positive gain shows a plus sign; zero shows nothing.
            reagent.SetValue(5);
            Assert.Equal("+5", reagent.LabelValue.Text);
            reagent.SetValue(0);
            Assert.Equal("", reagent.LabelValue.Text);
        }
    }
}
