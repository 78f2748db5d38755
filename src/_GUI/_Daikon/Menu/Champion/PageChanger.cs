using System.Collections;
using UnityEngine;
using _GUI._Daikon.Menu.Profile;

namespace _GUI._Daikon.Menu.Champion
{
    /// <summary>
    /// The page arrows of the hero grid: each is shown while there is a page that way. A turn keeps
    /// the grid's buttons off for TurnTime seconds, and no other turn starts meanwhile.
    /// </summary>
    public class PageChanger : MonoBehaviour
    {
        public UIProfileMenu ProfileMenu;

        public dfControl previousButton;

        public dfControl nextButton;

        public float TurnTime = 0.5f;

        public bool IsTurningPage { get; private set; }

        private void Awake()
        {
            previousButton.Click += PreviousPage;
            nextButton.Click += NextPage;
        }

        public void SetChangePageButtons()
        {
            previousButton.IsVisible = ProfileMenu.IsTherePreviousPage();
            nextButton.IsVisible = ProfileMenu.IsThereNextPage();
        }

        public void Hide()
        {
            previousButton.Hide();
            nextButton.Hide();
        }

        public void PreviousPage(dfControl control, dfMouseEventArgs args)
        {
            if (ProfileMenu.PreviousPage())
            {
                StartCoroutine(Turn());
            }
        }

        public void NextPage(dfControl control, dfMouseEventArgs args)
        {
            if (ProfileMenu.NextPage())
            {
                StartCoroutine(Turn());
            }
        }

        private IEnumerator Turn()
        {
            IsTurningPage = true;
            ProfileMenu.DisableButtons();
            yield return new WaitForSeconds(TurnTime);
            ProfileMenu.EnableButtons();
            IsTurningPage = false;
        }
    }
}
