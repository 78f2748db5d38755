namespace _GUI._Daikon.Layout
{
    /// <summary>The in-match HUD.</summary>
    public class UIGameLayout : UILayout
    {
        public static UIGameLayout instance;

        public ChannelingHUDItem ChannelingHUDItem;

        private void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            base.OnDestroy();
        }
    }
}
