/*
 * Back navigation for one menu. It keeps a stack of previously shown child menus, filled through
 * Push from the menu's onChildMenuChange, and pops it when the back button or a back key is used.
 * Initialize must run first, since it wires both Push and the button handler. While visible,
 * Update polls Escape and the pad's BACK and B buttons and sends them through GoBackByKey, which
 * filters out dialogs, open sections and matchmaking before calling GoBack.
 */
using UnityEngine;
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Layout;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Play;
using Assets._Debug;
using Assets._OutGame;
using dfTools._UIAssistant;

namespace _GUI._Daikon.Menu
{
	public class UIMenuNavigation : UIElement 
	{
		public dfButton BackButton;

		public UIMenu Menu;
		
		/// <summary>
		/// Menu last returned by Pop. Push ignores any change whose target is this menu, so going
		/// back to it does not push the menu being left; it stays set until Clear, so a later
		/// forward move to it is not recorded either.
		/// </summary>
		protected UIMenu previousMenu;
		
		/// <summary>
		/// Ordered oldest first; the last entry is where Back returns to.
		/// </summary>
		protected List<UIMenu> menuStack = new List<UIMenu>();
		
		protected UISectionNavigation sectionNavigation;

		public override void Initialize ()
		{
			base.Initialize();
			
			Menu.onChildMenuChange += Push;
			
			DebugManager.Assert(BackButton != null);
			BackButton.MouseDown += BackButtonOnClick;
		}

		private void OnDestroy()
		{
			if (Menu != null)
			{
				Menu.onChildMenuChange -= Push;
			}

			if (BackButton != null)
			{
				BackButton.MouseDown -= BackButtonOnClick;
			}
		}

		public void BackButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
            if (EquipmentMenu.instance.IsDraggingItem)
                return;

            UITutorialPopup.instance.HideOnBack();
			GoBack();
		}

		public virtual void GoBack()
		{
            // Resets the current child's section navigation to its first section before leaving;
            // with an empty stack nothing is brought in.
            if (Menu && Menu.CurrentChild)
            {
                sectionNavigation = Menu.CurrentChild.GetComponent<UISectionNavigation>();
            }
            if (sectionNavigation != null)
            {
                sectionNavigation.CurrentSection = 0;
            }

			previousMenu = Pop();
			
			if (previousMenu != null)
			{
				previousMenu.BringIn();
			}
		}

        /// <summary>
        /// Back by key is skipped while a dialog or the friends list is open, and at most once per
        /// use of the focus flag. On a pad it first backs out of sections past the first. During
        /// matchmaking it cancels the search instead. On the login screen it opens the quit prompt.
        /// </summary>
        public virtual void GoBackByKey()
        {
            if (UILogin.instance != null && UILogin.instance.IsVisible)
            {
                UILogin.instance.ToggleQuitGame();
                return;
            }

            if (UITutorialDialog.instance.IsVisible || UIDialog.instance.IsVisible || UIMiniFriendsMenu.instance.MiniFriendsMenuContainer.IsVisible)
                return;

            // On a pad, a child or the menu itself showing a section past the first makes the
            // press return early, before the focus flag is set.
            if (InputManager.InputType == InputType.Pad)
            {
                if (InputController.ControlFocusUsed)
                    return;

                if (Menu)
                {
                    if (Menu.CurrentChild)
                    {
                        sectionNavigation = Menu.CurrentChild.GetComponent<UISectionNavigation>();
                    }
                    if (sectionNavigation != null)
                    {
                        if (sectionNavigation.CurrentSection > 0)
                            return;
                    }

                    sectionNavigation = Menu.GetComponent<UISectionNavigation>();
                    if (sectionNavigation != null)
                    {
                        if (sectionNavigation.CurrentSection > 0)
                            return;
                    }                    
                }

                // The flag is set before the matchmaking and connecting-dialog checks, so the
                // press counts as used even when it only cancels matchmaking or is dropped.
                InputController.ControlFocusUsed = true;
            }
            else
            {
                if (InputController.ControlFocusUsed)
                    return;

                InputController.ControlFocusUsed = true;
            }

	       if (UIHeader.instance.CurrentType == UIHeaderType.Matchmaking) 
	       {
	           UIPlayMenu.instance.ExitMatchmaking(true);
	           return;
	       }

	       if (UIFriendsConnectingDialog.instance.IsVisible) return;

	        GoBack();
	    }

        public void Update()
        {
            if (!IsVisible)
                return;

            if (InputManager.InputType == InputType.Pad)
            {
                if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BACK) ||
                    Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTB))
                {
                    GoBackByKey();
                }
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GoBackByKey();
            }
        }

		/// <summary>
		/// Moving to the initial child empties the stack and hides Back. A target equal to the last
		/// popped or the current menu is ignored. A target already on the stack truncates the stack
		/// from that entry on, and any other change pushes the menu being left and shows Back.
		/// Example: stack [A, B], moving from C to A leaves [].
		/// </summary>
		public virtual void Push(UIMenu currentMenu, UIMenu nextMenu)
		{
			if (nextMenu == Menu.InitialChild)
			{
				menuStack.Clear();
                BackButton.Hide();
				return;
			}
			
			if (nextMenu == previousMenu || nextMenu == currentMenu)
			{
				return;
			}
			
			if (menuStack.Contains(nextMenu))
			{
				for(int i = 0; i < menuStack.Count; i++)
				{
					if (menuStack[i] == nextMenu)
					{
						menuStack.RemoveRange(i, menuStack.Count - i);
						break;
					}
				}
			}
			else if (currentMenu != null)
			{
				menuStack.Add(currentMenu);
				BackButton.Show();
			}
		}

		public virtual UIMenu Pop()
		{
			// Returns null on an empty stack instead of throwing.
			if (menuStack.Count <= 0) return null;
			
			UIMenu menu = menuStack[menuStack.Count - 1];
			menuStack.RemoveAt(menuStack.Count - 1);
			return menu;
		}

        public void Clear()
        {
            menuStack.Clear();
            // Also forgets the last popped menu, so Push will record a move back to it again.
            previousMenu = null;
        }

        public UIMenu LastPushed()
        {
            // Peeks at the top of the stack without removing it.
            if (menuStack.Count > 0)
                return menuStack[menuStack.Count - 1];
            
            return null;
        }
	}
}
