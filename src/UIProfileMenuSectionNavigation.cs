/*
 * Builds pad navigation for the profile menu's character icons as a wrapping grid. When the
 * section is shown, RefreshAll keeps the list's selection on a visible icon and clears and
 * recomputes the left, right, up and down links of each visible icon. It then re-initializes the
 * list's UISection so it subscribes to the current controls. Finally it starts two coroutines: one
 * selects the chosen icon after layout, and the other polls the bumpers and triggers to switch
 * filters or pages while a pad is in use. RefreshNeighbors clears the links of every icon and
 * replays OnShow so the grid is rebuilt.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Profile;

public class UIProfileMenuSectionNavigation : UISectionNavigation {
	/// <summary>
	/// Number of icons per grid row; the column and row arithmetic in SetUpConnections divides list
	/// indices by it.
	/// </summary>
	private int inRow = 4;

	private UIProfileMenu profileMenu;

	/// <summary>
	/// Resolved lazily from the same GameObject and cached after the first call.
	/// </summary>
	public UIProfileMenu ProfileMenu { get { if (profileMenu == null) { profileMenu = GetComponent<UIProfileMenu>(); } return profileMenu; } }

	protected override void ShowSection() {
		base.ShowSection();
		RefreshAll();
	}

	public void RefreshAll() {
		if(!ProfileMenu.IsVisible) {
			return;
		}
		UISection heroesListSection = ProfileMenu.CharactersList.GetComponent<UISection>();
		// A selection that is missing or hidden is replaced, so the later Select call lands on an
		// icon the player can see.
		if(heroesListSection.selectedChild == null || !heroesListSection.selectedChild.GetComponent<dfControl>().IsVisible) {
			// FirstOrDefault returns null when no icon is visible; the grid then has no selection.
			dfControl firstVisible = ProfileMenu.CharactersList.Controls.FirstOrDefault(a => a.GetComponent<dfControl>().IsVisible);
			heroesListSection.selectedChild = firstVisible == null ? null : firstVisible.GetComponent<UISectionControl>();
		}
		// All indices below refer to this filtered list, so hidden icons take no grid slot and
		// every link skips over them.
		dfList<dfControl> visibleCharacters = ProfileMenu.CharactersList.Controls.Where(a => a.IsVisible && a.GetComponent<UISectionControl>()	!= null);
		for (int i = 0; i < visibleCharacters.Count; i++) {
			UISectionControl currentSectionControl = visibleCharacters[i].gameObject.GetComponent<UISectionControl>();
			if(currentSectionControl == null) {
				Debug.LogWarning("Null", visibleCharacters[i]);
				continue;
			}
			// Links are cleared first because SetUpConnections only fills links that are still
			// null.
			currentSectionControl.SelectOnLeft = null;
			currentSectionControl.SelectOnRight = null;
			currentSectionControl.SelectOnUp = null;
			currentSectionControl.SelectOnDown = null;

			SetUpConnections(currentSectionControl, i, visibleCharacters);
		}
		// Deinitialize before Initialize removes the old onSelect handlers, so re-collecting the
		// controls does not subscribe any of them twice.
		ProfileMenu.CharactersList.GetComponent<UISection>().Deinitialize();
		ProfileMenu.CharactersList.GetComponent<UISection>().Initialize();
		
		StartCoroutine(SelectFirstHero());
		StartCoroutine(CheckForTriggers());
	}

	/// <summary>
	/// Left and right wrap around the whole list: with 6 icons, index 0 links left to 5 and index 5
	/// links right to 0.
	/// </summary>
	private void SetUpConnections(UISectionControl currentSectionControl, int i, dfList<dfControl> visibleCharacters) {
		if(currentSectionControl.SelectOnLeft == null) {
			var indexOfLeft = i - 1;
			indexOfLeft += visibleCharacters.Count;
			indexOfLeft %= visibleCharacters.Count;
			currentSectionControl.SelectOnLeft = visibleCharacters[indexOfLeft];
		}
		if(currentSectionControl.SelectOnRight == null) {
			var indexOfRight = i + 1;
			indexOfRight += visibleCharacters.Count;
			indexOfRight %= visibleCharacters.Count;
			currentSectionControl.SelectOnRight = visibleCharacters[indexOfRight];
		}
		// Down goes to the same column one row lower and wraps to the top. With 6 icons in rows
		// 0-3 and 4-5, index 1 has an icon below, so rowsCount is 2 and row becomes 1, giving 5.
		// Index 4 has none below, so rowsCount is 1 and row 1 wraps to 0, giving 0. Index 2 has no
		// other row in its column and links back to itself.
		if(currentSectionControl.SelectOnDown == null) {
			var column = i % inRow;
			var row = i / inRow;
			int rowsCount;
			if(visibleCharacters.Count > i + inRow) {
				rowsCount = visibleCharacters.Count / inRow + 1;
				row++;
			} else {
				rowsCount = visibleCharacters.Count / inRow;
				if(column % inRow >= visibleCharacters.Count % inRow) {
					row++;
				}
			}
			// rowsCount is 0 when fewer than inRow icons are visible, and a modulo by zero would
			// throw, so the wrap is skipped and row stays as computed.
			if(rowsCount != 0) {
				row += rowsCount;
				row %= rowsCount;
			}
			int indexOfControl = row * inRow + column;
			currentSectionControl.SelectOnDown = visibleCharacters[indexOfControl];
		}
		// Up counts only the rows that reach this column, one fewer for columns beyond the last
		// row's length. With 6 icons, index 1 sees 2 rows, so row -1 wraps to 1 and links to 5,
		// while index 2 sees 1 row and links to itself.
		if(currentSectionControl.SelectOnUp == null) {
			var column = i % inRow;
			var row = i / inRow;
			int rowsCount = visibleCharacters.Count / inRow + 1;
			if(column % inRow >= visibleCharacters.Count % inRow) {
				rowsCount--;
			}
			row--;
			row += rowsCount;
			row %= rowsCount;
			int indexOfControl = row * inRow + column;
			currentSectionControl.SelectOnUp = visibleCharacters[indexOfControl];
		}
	}

	/// <summary>
	/// Clears links for every icon, hidden ones included, then replays OnShow, which resets the
	/// section index and, under pad input, rebuilds the grid through ShowSection and RefreshAll.
	/// </summary>
	public void RefreshNeighbors() {
		for(int i = 0; i < ProfileMenu.CharactersList.Controls.Count; i++) {
			dfControl heroIcon = ProfileMenu.CharactersList.Controls[i];
			UISectionControl sectionControl = heroIcon.GetComponent<UISectionControl>();
			if(sectionControl == null) {
				// Icons that carry a ProfileCharacterListPlaceholder are skipped without a log
				// message.
				if(heroIcon.GetComponent<ProfileCharacterListPlaceholder>() == null) {
					Debug.Log("There is no UISectionControl!", heroIcon);
				}
				continue;
			}
			sectionControl.SelectOnUp = null;
			sectionControl.SelectOnDown = null;
			sectionControl.SelectOnLeft = null;
			sectionControl.SelectOnRight = null;
		}
		OnShow(GetComponent<dfControl>(), true);
	}
	
	/// <summary>
	/// Set while a CheckForTriggers loop runs, so repeated RefreshAll calls start at most one
	/// polling loop.
	/// </summary>
	bool checkingTriggers = false;
	IEnumerator SelectFirstHero () {
		// Waits until layout has run so the selected icon's visibility is current. A grid with no
		// visible icon has nothing to select.
		yield return new WaitForEndOfFrame();
		if(ProfileMenu.IsVisible && ProfileMenu.CharactersList.GetComponent<UISection>().selectedChild != null) {
			ProfileMenu.CharactersList.GetComponent<UISection>().selectedChild.Select();
		}
	}
	IEnumerator CheckForTriggers() {
		if(checkingTriggers) {
			yield break;
		}
		checkingTriggers = true;
		yield return new WaitForEndOfFrame();
		// Polls once per frame and ends when the menu hides or input leaves the pad, then clears
		// the flag so a later refresh can start polling again.
		while(profileMenu.IsVisible && InputManager.InputType == InputType.Pad) {
			yield return new WaitForEndOfFrame();
			// The bumpers step through filters and rebuild the links for the icon set left after
			// the change; the triggers below turn pages without rebuilding links here.
			if(Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LB)) {
				UIProfileMenu.instance.filterPanel.SetPreviousFilter();
				UIProfileMenu.instance.RefreshNeighbors();
			}
			if(Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RB)) {
				UIProfileMenu.instance.filterPanel.SetNextFilter();
				UIProfileMenu.instance.RefreshNeighbors();
			}
			if(Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LTRIGGER)) {
				UIProfileMenu.instance.PagesChanger.PreviousPage(null, null);
			}
			if(Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RTRIGGER)) {
				UIProfileMenu.instance.PagesChanger.NextPage(null, null);
			}
		}
		checkingTriggers = false;
	}
}
