using System;
using UnityEngine;

namespace _GUI._Daikon.Menu.Profile
{
    /// <summary>
    /// The three role tabs of the hero menus (power, range, melee). Clicking one toggles it; the
    /// pad's shoulder buttons step through none, each tab alone, and none again.
    /// </summary>
    public class FilterPanel : MonoBehaviour
    {
        public dfCheckbox leftFilter;

        public dfCheckbox middleFilter;

        public dfCheckbox rightFilter;

        /// <summary>Raised with the tabs checked: power, range, melee.</summary>
        public event Action<bool, bool, bool> filterChanged;

        private void Awake()
        {
            foreach (dfCheckbox filter in Filters)
            {
                filter.Click += (control, args) => UpdateCharacters();
            }
        }

        private dfCheckbox[] Filters
        {
            get { return new[] { leftFilter, middleFilter, rightFilter }; }
        }

        public void UpdateCharacters()
        {
            if (filterChanged != null)
            {
                filterChanged(leftFilter.IsChecked, middleFilter.IsChecked, rightFilter.IsChecked);
            }
        }

        public void SetPreviousFilter()
        {
            SelectOnly(Array.FindIndex(Filters, f => f.IsChecked) + 3);
        }

        public void SetNextFilter()
        {
            SelectOnly(Array.FindIndex(Filters, f => f.IsChecked) + 1);
        }

        /// <summary>Checks tab (index mod 4) alone; index 3 checks none.</summary>
        private void SelectOnly(int index)
        {
            dfCheckbox[] filters = Filters;
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].IsChecked = i == index % 4;
            }
            UpdateCharacters();
        }
    }
}
