using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.Profile
{
    /// <summary>A hero's menu, as far as its pad navigation reads it: the filter tabs.</summary>
    public class UICharacterMenu : UIMenu
    {
        public FilterPanel filterPanel;
    }
}
