namespace _GUI._Daikon.HUD
{
    /// <summary>The stats panel of the selected hero, toggled from the player panel.</summary>
    public class HUDStats : HUDElement
    {
        public IHeroControllable SelectedHero { get; private set; }

        public void SetSelectedHero(IHeroControllable hero)
        {
            SelectedHero = hero;
        }
    }
}
