/*
 * Hero collection screen. It builds one list item per available hero, plus placeholder tiles,
 * filters the items by role and shows them in pages of maxHeroesOnPage. Show builds the list once,
 * while AllHeroes is null, then refreshes availability and calls filterPanel.UpdateCharacters.
 * HandleFilterChanged, subscribed to the panel's filterChanged event, decides which items appear
 * on the current page. Page changes adjust actualPage and call UpdateCharacters again. Clicking a
 * hero opens onCharacterClickMenu, or offers the shop when the hero is not available.
 * DisableButtons and EnableButtons toggle interactivity around page turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets._Manager;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Champion;
using _GUI._Daikon.Popup;

namespace _GUI._Daikon.Menu.Profile
{
	public class UIProfileMenu : UIMenu
	{
		public float offsetOffset;
		public Action<UICharacterMenu> onCharacterClick;
		public dfScrollPanel CharactersList;
		public GameObject profileCharacterListItem;
		public GameObject profileCharacterListPlaceholder;
		public FilterPanel filterPanel;
		/// <summary>
		/// Number of items that passed the last filter. Paging compares page offsets against it.
		/// </summary>
		public int VisibleHeroes = 0;
		public UICharacterMenu onCharacterClickMenu;
		public ParticleSystem ambientSparks;
		public List<string> placeholderChars;

		/// <summary>
		/// Set in Start and cleared in OnDestroy, but only if it still points at this menu.
		/// </summary>
		public static UIProfileMenu instance;

		private List<ProfileCharacterListItem> profileCharacterListItems = new List<ProfileCharacterListItem>();

		private List<ProfileCharacterListPlaceholder> profileCharacterListPlaceholders = new List<ProfileCharacterListPlaceholder>();
		public List<ProfileCharacterListItem> ProfileCharacterListItems
		{
			get { return profileCharacterListItems; }
		}

		private HeroInitValues[] AllAvailableHeroes;
		[HideInInspector]
		public List<Hero> AllHeroes;
		private Hero lastSelectedHero;

		public int ColumnsCount;
		public int maxHeroesOnPage;
		public int actualPage;
		public PageChanger PagesChanger;
		public List<dfControl> DisableWhenTurningPage;
		public CameraScreenGrabber screenGrabber;			

		public UIProfileMenuSectionNavigation SectionNavigation;

		private int lastSelectedHeroIndex;
		/// <summary>
		/// The setter wraps around. With 5 items, 5 becomes 0 and -1 becomes 4. With an empty list,
		/// a negative value logs an error and keeps the old index, while any value of 0 or more
		/// gives 0.
		/// </summary>
		public int LastSelectedHeroIndex
		{
			get { return lastSelectedHeroIndex; }
			set
			{
				if (value >= profileCharacterListItems.Count)
				{
					lastSelectedHeroIndex = 0;
				}
				else if (value < 0)
				{
					if (profileCharacterListItems.Count <= 0)
					{
						Debug.LogError("Character list is empty. Can't set LastSelectedHeroIndex.");
					}
					else
					{
						lastSelectedHeroIndex = profileCharacterListItems.Count - 1;
					}
				}
				else
				{
					lastSelectedHeroIndex = value;
				}
			}
		}

		protected override void Start()
		{
			// Assigned in code, so any inspector value is replaced by 12 before base.Start runs.
			maxHeroesOnPage = 12;
			base.Start();
			filterPanel.filterChanged += HandleFilterChanged;
			instance = this;
			ambientSparks.gameObject.SetActive(false);
		}

		protected void OnDestroy()
		{
			if (filterPanel != null)
			{
				filterPanel.filterChanged -= HandleFilterChanged;
			}

			if (instance == this)
			{
				instance = null;
			}
		}

		/// <summary>
		/// Works in two passes. The first collects matching items and hides the rest. The second
		/// hides every item and shows only the slice for actualPage. For example, page 1 at 12 per
		/// page shows filtered items 12 to 23.
		/// </summary>
		void HandleFilterChanged(bool power, bool range, bool melee)
		{
			List<ProfileCharacterListItem> filteredHeroes = new List<ProfileCharacterListItem>();

			for (int i = 0; i < profileCharacterListItems.Count; i++)
			{
				ProfileCharacterListItem character = profileCharacterListItems[i];
				if (HeroMatchRoles(power, range, melee, character))
				{
					filteredHeroes.Add(character);
					character.ResetGlow();
				}
				else
				{
					character.Hide();
				}
			}

			// Selecting all three filters counts the same as selecting none, so placeholders show
			// in both cases.
			if ((!power || !melee || !range) && (power || melee || range))
			{
				//Do not show empty placeholders if some of the filters are selected
				foreach (var characterListPlaceHolder in profileCharacterListPlaceholders)
				{
					characterListPlaceHolder.Hide();
				}
			}
			else
			{
				//Show all empty placeholders if none of the filters are selected.
				foreach (var characterListPlaceHolder in profileCharacterListPlaceholders)
				{
					characterListPlaceHolder.Show();
				}
			}

			VisibleHeroes = filteredHeroes.Count;
			// Returns to page 0 when the filtered list no longer reaches the current page. For
			// example, 10 visible heroes on page 1 at 12 per page.
			CheckActualPageIsVisible();

			foreach (ProfileCharacterListItem profileCharacterListItem in profileCharacterListItems)
			{
				profileCharacterListItem.Hide();
			}

			for (int i = actualPage * maxHeroesOnPage; i < actualPage*maxHeroesOnPage+maxHeroesOnPage; i++)
			{
				if (filteredHeroes.Count <= i)
				{
					break;
				}
				filteredHeroes[i].Show();
			}

			PagesChanger.SetChangePageButtons();

			// Pad navigation links depend on which items are visible, so they are rebuilt after
			// the change.
			if (InputManager.InputType == InputType.Pad)
			{
				SectionNavigation.RefreshAll();
			}
		}

		bool HeroMatchRoles(bool power, bool range, bool melee, ProfileCharacterListItem character)
		{
			// Roles combine with OR: a hero matches if any selected role applies, and every hero
			// matches when no role is selected.
			if ((power && character.IsHeroUsingPower()) || (range && character.IsHeroRange()) || (melee && character.IsHeroMelee()) || (power == false && range == false && melee == false))
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		public void RefreshNeighbors()
		{
			// The navigation component is looked up on every call, not cached.
			gameObject.GetComponent<UIProfileMenuSectionNavigation>().RefreshNeighbors();
		}

		public override void Show()
		{
			// Each opening starts on the first page.
			actualPage = 0;
			ambientSparks.gameObject.SetActive(true);

			if (AllHeroes == null)
			{
				GetAllHeroes();
			}

			InitCharactersAvailability();

			filterPanel.UpdateCharacters();			

			PagesChanger.SetChangePageButtons();

			base.Show();
		}

		void InitCharactersAvailability()
		{
			dfList<dfControl> listItems = CharactersList.Controls;
			
			// Children without a ProfileCharacterListItem, such as placeholders, are skipped.
			for (int i = 0; i < CharactersList.Controls.Count; i++)
			{
				dfControl item = listItems[i];
				ProfileCharacterListItem charListItem = item.GetComponent<ProfileCharacterListItem>();
				if (charListItem != null)
				{
					charListItem.UpdateAvailability();
					charListItem.ResetGlow();
				}
			}
		}

		public void GetAllHeroes()
		{
			CharactersList.Clear();
			profileCharacterListItems.Clear();
			// Only heroes whose IsAvailable flag is set get a list item.
			AllHeroes = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.Where(h => h.IsAvailable).ToList();

			for (int i = 0; i < AllHeroes.Count; i++)
			{
				Hero hero = AllHeroes[i];
				dfControl listItem = CharactersList.AddPrefab(profileCharacterListItem);
				ProfileCharacterListItem listCharItem = listItem.GetComponent<ProfileCharacterListItem>();
				profileCharacterListItems.Add(listCharItem);

				listCharItem.Init(hero);
				listCharItem.name = hero.GetEntityName();
				listCharItem.ResetGlow();
				// Mouse input goes through the character button's MouseDown. With a pad, the
				// item's own Click is also wired, and it forwards to the same handler.
				listCharItem.characterButton.MouseDown += OnCharacterClick;
				if (InputManager.InputType == InputType.Pad)
				{
					listCharItem.GetComponent<dfButton>().Click += OnCharacterParentClick;
				}				
			}

			// Placeholders fill the rest of the first page, limited by the number of
			// placeholderChars. For example, 9 heroes, 12 per page and 5 names give 3
			// placeholders, while 2 names give 2.
			if (AllHeroes.Count < maxHeroesOnPage)
			{
				for (int i = 0; i < maxHeroesOnPage - AllHeroes.Count; i++)
				{
					if (i >= placeholderChars.Count)
					{
						break;
					}

					dfControl listItem = CharactersList.AddPrefab(profileCharacterListPlaceholder);
					ProfileCharacterListPlaceholder charListItem = listItem.GetComponent<ProfileCharacterListPlaceholder>();
					profileCharacterListPlaceholders.Add(charListItem);
					charListItem.Init(placeholderChars[i]);
				}
			}
		}

		void OnCharacterClick(dfControl control, dfMouseEventArgs args)
		{
			// An event already marked used is ignored. args.Use below marks it, so the same click
			// is handled once.
			if (args.Used)
			{
				return;
			}
			ProfileCharacterListItem item = control.Parent.GetComponent<ProfileCharacterListItem>();

			lastSelectedHero = item.OutGameHero;
			// Set on the field directly, bypassing the wrapping setter.
			lastSelectedHeroIndex = profileCharacterListItems.IndexOf(item);

			if (item.IsAvailable)
			{
				onCharacterClickMenu.BringIn(item.OutGameHero);
			}
			else
			{
				// The first callback opens the hero menu anyway. The second opens the shop on
				// lastSelectedHero, which was set above.
				UIDialog.OnButtonClick[] callbacks = new UIDialog.OnButtonClick[]
				{
					() => { onCharacterClickMenu.BringIn(item.OutGameHero); },
					GoToShop			//for GO TO SHOP button
				};
				UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_GO_TO_SHOP, callbacks, false, false);
			}


			args.Use();
			// The external callback fires only for available heroes, not when the shop popup was
			// shown.
			if (onCharacterClick != null && item.IsAvailable)
			{
				onCharacterClick(onCharacterClickMenu);
			}
		}

		void OnCharacterParentClick(dfControl control, dfMouseEventArgs args)
		{
			// Builds a left-button mouse event on the item's character button, so pad clicks
			// follow the same path as mouse clicks.
			OnCharacterClick(control.GetComponent<ProfileCharacterListItem>().characterButton, new dfMouseEventArgs(control.GetComponent<ProfileCharacterListItem>().characterButton, dfMouseButtons.Left, 1, new Ray(), Vector2.zero, 0));				
		}

		void GoToShop()
		{
			// The flag is set before ForceOpenHero, so the shop uses the forced hero instead of
			// its own initial selection.
			UIShopMenu.DontSelectHeroOnStart = true;
			UIMenu menu = PersistentSingleton<GUIManager>.instance.MenuLayout.GetUIMenuItem(UIMenuType.ShopMenu).Menu;
			(menu as UIShopMenu).ForceOpenHero(lastSelectedHero);
		}

		public override void Hide()
		{
			base.Hide();
			ambientSparks.gameObject.SetActive(false);
			PagesChanger.Hide();

			//Cleanup
			foreach(ProfileCharacterListItem item in profileCharacterListItems)
			{
				// Items are hidden so the next Show starts from a blank list that the filter pass
				// then fills.
				item.Hide();
			}
		}

		public bool IsThereNextPage()
		{
			// For example, on page 0 at 12 per page with 13 visible heroes, 12 < 13, so a next
			// page exists.
			return actualPage * maxHeroesOnPage + maxHeroesOnPage < VisibleHeroes;
		}

		public bool IsTherePreviousPage()
		{
			return actualPage > 0;
		}

		private void CheckActualPageIsVisible()
		{
			if (actualPage*maxHeroesOnPage >= VisibleHeroes)
			{
				actualPage = 0;
			}
		}

		public bool PreviousPage(bool force = false)
		{
			if (IsTherePreviousPage())
			{
				// A turn already in progress blocks a new one unless force is set.
				if (!PagesChanger.IsTurningPage || force)
				{
					actualPage--;
					filterPanel.UpdateCharacters();
					return true;
				}
			}
			return false;
		}

		public bool NextPage(bool force = false)
		{
			if (IsThereNextPage())
			{
				if (!PagesChanger.IsTurningPage || force)
				{
					actualPage++;
					filterPanel.UpdateCharacters();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Blocks input on the listed controls and on every button inside each hero item while a
		/// page turns.
		/// </summary>
		public void DisableButtons()
		{
			foreach (dfControl control in DisableWhenTurningPage)
			{
				control.IsInteractive = false;
			}

			foreach (ProfileCharacterListItem profileCharacterListItem in profileCharacterListItems)
			{
				dfButton[] buttons = profileCharacterListItem.GetComponentsInChildren<dfButton>();
				foreach (dfButton button in buttons)
				{
					button.IsInteractive = false;
				}
			}
		}

		public void EnableButtons()
		{
			foreach (dfControl control in DisableWhenTurningPage)
			{
				control.IsInteractive = true;
			}

			foreach (ProfileCharacterListItem profileCharacterListItem in profileCharacterListItems)
			{
				dfButton[] buttons = profileCharacterListItem.GetComponentsInChildren<dfButton>();
				foreach (dfButton button in buttons)
				{
					button.IsInteractive = true;
					// Each button is invalidated so it redraws in its interactive state.
					button.Invalidate(true);
				}
			}
		}
	}
}
