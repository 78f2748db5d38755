namespace _GUI._Daikon.HUD
{
    /// <summary>The consumable items bar of the selected hero.</summary>
    public class HUDConsumables : HUDElement
    {
        public IHeroControllable SelectedHero { get; private set; }

        public void SelectHero(IHeroControllable hero)
        {
            SelectedHero = hero;
        }
    }
}
