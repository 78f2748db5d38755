using UnityEngine;

namespace _GUI._Daikon.Menu.Profile
{
    /// <summary>An empty card of the hero grid, naming a hero still to come.</summary>
    public class ProfileCharacterListPlaceholder : MonoBehaviour
    {
        public dfLabel nameLabel;

        public void Init(string name)
        {
            nameLabel.Text = name;
        }

        public void Show()
        {
            GetComponent<dfControl>().Show();
        }

        public void Hide()
        {
            GetComponent<dfControl>().Hide();
        }
    }
}
