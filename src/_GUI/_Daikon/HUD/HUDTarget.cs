using Assets._Controllable.BasicEntity;

namespace _GUI._Daikon.HUD
{
    /// <summary>The panel of the selected entity's attack target, shown while it has one.</summary>
    public class HUDTarget : HUDElement
    {
        private IEntityControllable _target;

        public IEntityControllable Target
        {
            get { return _target; }
            set
            {
                _target = value;
                if (value != null)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }
    }
}
