using System.Linq;
using Assets._OutGame;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
    /// <summary>
    /// The shop, opened on a hero: on opening it selects the first hero of the game unless told
    /// not to, as when the hero grid sends the player here for a hero they lack.
    /// </summary>
    public class UIShopMenu : UIMenu
    {
        public static bool DontSelectHeroOnStart;

        public dfLabel HeroLabel;

        public Hero SelectedHero { get; private set; }

        public void ForceOpenHero(Hero hero)
        {
            SelectedHero = hero;
            UIMenuManager.GoToMenu(UIMenuType.ShopMenu);
        }

        public override void Show()
        {
            base.Show();
            if (!DontSelectHeroOnStart)
            {
                SelectedHero = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(hero => hero.IsAvilable);
            }
            DontSelectHeroOnStart = false;
            HeroLabel.Text = SelectedHero.GetEntityName();
        }
    }
}
