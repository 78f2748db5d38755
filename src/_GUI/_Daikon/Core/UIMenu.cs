using UnityEngine;

namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A screen. A menu with a parent menu is one of its children: bringing it in makes it the
    /// parent's current child and hides the one before. A menu without a parent is a top screen
    /// of the menu layout: bringing it in hides the other top screens.
    /// </summary>
    public class UIMenu : UIElement
    {
        public delegate void OnChildMenuChange(UIMenu current, UIMenu next);

        public event OnChildMenuChange onChildMenuChange;

        public UIMenu ParentMenu;

        [SerializeField]
        private UIMenu initialChild;

        /// <summary>The game state this screen belongs to; a child menu takes its parent's.</summary>
        public GameStateType gameState;

        public UIMenu CurrentChild { get; private set; }

        public UIMenu InitialChild
        {
            get { return initialChild; }
            set { initialChild = value; }
        }

        public GameState GameState
        {
            get { return ParentMenu != null ? ParentMenu.GameState : GameStateManager.GetState(gameState); }
        }

        /// <summary>A menu's current child shows and hides with it.</summary>
        public override void Show()
        {
            base.Show();
            if (CurrentChild != null)
            {
                CurrentChild.Show();
            }
        }

        public override void Hide()
        {
            if (CurrentChild != null)
            {
                CurrentChild.Hide();
            }
            base.Hide();
        }

        public virtual void BringIn()
        {
            if (ParentMenu != null)
            {
                ParentMenu.BringInChild(this);
            }
            else if (GUIManager.instance.MenuLayout != null)
            {
                foreach (var item in GUIManager.instance.MenuLayout.menuItems)
                {
                    if (item.Menu != null && item.Menu != this && item.Menu.ParentMenu == null && item.Menu.IsVisible)
                    {
                        item.Menu.Hide();
                    }
                }
            }
            Show();
            // Not when showing sent the player to another screen (the main menu without a user).
            if (CurrentChild == null && initialChild != null && IsVisible)
            {
                initialChild.BringIn();
            }
        }

        private void BringInChild(UIMenu child)
        {
            if (!IsVisible)
            {
                BringIn();
            }
            UIMenu previous = CurrentChild;
            if (onChildMenuChange != null)
            {
                onChildMenuChange(previous, child);
            }
            if (previous != null && previous != child)
            {
                previous.Hide();
            }
            CurrentChild = child;
        }
    }
}
