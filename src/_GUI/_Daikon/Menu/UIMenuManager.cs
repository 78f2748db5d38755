/*
 * Persistent singleton that switches between menus of the GUIManager's menu layout and keeps the
 * active item in the static Current. GoToMenu raises onMenuChange with the old and new types,
 * looks up the item, brings its menu in and then raises onMenuChanged, while the lookup helpers
 * scan the layout's item list. Current is cleared when the game state enters LoadingGame and when
 * the registered instance is destroyed.
 */
using Assets;
using Assets._Debug;
using UnityEngine;
using _GUI._Daikon.Core;
using _GUI._Daikon.Layout;
using System;
using _GUI._Daikon.Menu;

namespace _GUI._Daikon.Menu
{
    public class UIMenuManager : PersistentSingleton<UIMenuManager>
    {
        public static UIMenuItem Current;

        public event Action<UIMenuType> onMenuChanged;
		public event OnMenuChange onMenuChange;
		
		private void Start()
		{
			// Assumes the GameStateManager singleton already exists; the handler is removed again
			// in OnDestroy.
			PersistentSingleton<GameStateManager>.instance.onStateChanged += OnStateChanged;
		}

	    private void OnStateChanged(GameStateType state)
	    {
	        if(state == GameStateType.LoadingGame)
	            Current = null;
	    }

		/// <summary>
		/// onMenuChange is raised before the lookup, from Current's type (None while Current is
		/// unset, as after the loading state). Returns null without a layout or without a menu of
		/// that type.
		/// </summary>
		public static UIMenu GoToMenu(UIMenuType type)
		{
			if (instance.onMenuChange != null)		   
			    instance.onMenuChange(Current != null ? Current.Type : UIMenuType.None, type);
				
			if (GUIManager.instance.MenuLayout == null)
				return null;
			
			
			Current = GUIManager.instance.MenuLayout.GetUIMenuItem(type);

			DebugManager.Assert(Current != null, "No " + type.ToString() + " menu found!");
			
			if(Current == null)
			    return null;
			
			Current.Menu.BringIn();
            if (instance.onMenuChanged != null)
                instance.onMenuChanged(type);

		    return Current.Menu;
		}

        /// <summary>
        /// Unlike GoToMenu, it sets Current without bringing the menu in or raising events, and it
        /// assumes a layout is present.
        /// </summary>
        public static UIMenu GetMenu(UIMenuType type)
        {
            Current = GUIManager.instance.MenuLayout.GetUIMenuItem(type);

            if (Current == null)
                return null;

            return Current.Menu;
        }

        /// <summary>
        /// Returns the first item of that type, or null; any later item of the same type is never
        /// found.
        /// </summary>
        public static UIMenuItem GetUIMenuItem(UIMenuType type)
        {
            foreach (var item in GUIManager.instance.MenuLayout.menuItems)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }

        public static UIMenuItem GetUIMenuItem(UIMenu menu)
        {
            foreach (var item in GUIManager.instance.MenuLayout.menuItems)
            {
                if (item.Menu == menu)
                {
                    return item;
                }
            }

            return null;
        }

	    protected override void OnDestroy()
	    {
	        // Only the registered instance clears the shared state, so destroying any other object
	        // of this type leaves Current and the subscription alone.
	        if (instance == this)
	        {
	            Current = null;
                if(PersistentSingleton<GameStateManager>.instance != null)
                    PersistentSingleton<GameStateManager>.instance.onStateChanged -= OnStateChanged;
	        }
	        base.OnDestroy();
	    }
	}
}
