/*
 * Sets up pad navigation for the room lobby. When it is shown, the champion cards are linked into
 * a horizontal ring and the last card becomes the scroll list's selection. After the frame ends,
 * the second section's selection is set to the ready or start button, and then the last card is
 * selected.
 */
using System.Collections;

using UnityEngine;

using _GUI._Daikon.Menu.RoomLobby;

public class UIRoomLobbySectionNavigation : UISectionNavigation {
	private UIRoomLobby roomLobbyMenu;

	protected override void Initialize() {
		base.Initialize();
		// roomLobbyMenu is set only here; the base class runs Initialize in Awake under pad input
		// and before ShowSection on a switch to pad.
		roomLobbyMenu = (UIRoomLobby)Menu;
	}

	protected override void ShowSection() {
		base.ShowSection();
		// With no cards there is nothing to link or select, so the section stays as the base left
		// it.
		if(roomLobbyMenu.ChampionCards.Count == 0) {
			return;
		}
		UISectionControl first = roomLobbyMenu.ChampionCards[0].GetComponent<UISectionControl>();
		UISectionControl last = roomLobbyMenu.ChampionCards[roomLobbyMenu.ChampionCards.Count - 1].GetComponent<UISectionControl>();
		for(int i = 0; i < roomLobbyMenu.ChampionCards.Count; i++) {
			UISectionControl current = roomLobbyMenu.ChampionCards[i].gameObject.GetComponent<UISectionControl>();
			if(i > 0) {
				current.SelectOnLeft = roomLobbyMenu.ChampionCards[i - 1].GetComponent<dfControl>();
			}
			if(i < roomLobbyMenu.ChampionCards.Count - 1) {
				current.SelectOnRight = roomLobbyMenu.ChampionCards[i + 1].GetComponent<dfControl>();
			}
		}
		// Closes the ring: with 3 cards, card 0 goes left to card 2 and card 2 goes right to card
		// 0, and a single card links to itself both ways.
		first.GetComponent<UISectionControl>().SelectOnLeft = last.Control;
		last.GetComponent<UISectionControl>().SelectOnRight = first.Control;
		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().selectedChild = last;
		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().Deinitialize();
		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().Initialize();

		StartCoroutine(SelectFirstHero());
	}
	IEnumerator SelectFirstHero () {
		yield return new WaitForEndOfFrame();
		if(roomLobbyMenu.readyButton.IsVisible) {
			sections[1].selectedChild = roomLobbyMenu.readyButton.GetComponent<UISectionControl>();
		}
		// Checked after the ready button, so the start button wins when both are visible.
		if(roomLobbyMenu.startButton.IsVisible) {
			sections[1].selectedChild = roomLobbyMenu.startButton.GetComponent<UISectionControl>();
		}
		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().selectedChild.Select();
	}
}
