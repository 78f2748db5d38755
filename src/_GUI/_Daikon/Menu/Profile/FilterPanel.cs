using UnityEngine;

namespace _GUI._Daikon.Menu.Profile
{
    /// <summary>The three filter tabs of the hero menus.</summary>
    public class FilterPanel : MonoBehaviour
    {
        public dfCheckbox leftFilter;

        public dfCheckbox middleFilter;

        public dfCheckbox rightFilter;
    }
}
