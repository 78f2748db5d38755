/*
 * Base menu page with empty virtual hooks, for subclasses, to load a hero and to clear the page.
 */
using Assets._OutGame;
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.Profile
{
	public class UICharacterMenuPage : UIMenu
	{
		public virtual void InitWithHeroInitValues(Hero hero)
		{
			
		}

		public virtual void Clear()
		{
		}
	}
}
