/*
 * Base class for pad navigation across an ordered array of sections inside a menu. Showing the
 * menu resets the current section to the first and, under pad input, calls the ShowSection hook
 * that subclasses fill in. Each frame while the menu is visible, Update checks the previous and
 * next buttons. Moves are deferred to the end of the frame, happen only if no control used the
 * focus input that frame, and select the neighbouring section's remembered child. UISection
 * updates CurrentSection when one of its controls is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using _GUI._Daikon.Core;

public class UISectionNavigation : MonoBehaviour {
	public UISection[] sections;
	/// <summary>
	/// Used only when PreviousSectionButtonTypes is empty; DefaultNextButtonType plays the same
	/// role for NextSectionButtonTypes.
	/// </summary>
	public PadController.ControllerButtons DefaultPreviousButtonType = PadController.ControllerButtons.BUTB;
	public List<PadController.ControllerButtons> PreviousSectionButtonTypes;
	public PadController.ControllerButtons DefaultNextButtonType = PadController.ControllerButtons.BUTA;
	public List<PadController.ControllerButtons> NextSectionButtonTypes;

	/// <summary>
	/// Raised after moving back, with the selected control of the section that was left.
	/// </summary>
	public event Action<dfControl> onMoveToPreviousSection;
	
	protected int currentSection = 0;
	public int CurrentSection { get { return currentSection; } set { currentSection = value; } }

	private UIMenu menu;
	public UIMenu Menu { get { if(menu == null) { menu = GetComponent<UIMenu>(); } return menu; } }

	/// <summary>
	/// Returns 0 both for the first section and for a null or unlisted one.
	/// </summary>
	public int GetSectionIndex(UISection section) {
		for(int i = 0; i < sections.Length; i++) {
			if(section != null && sections != null && sections[i] != null && sections[i].Equals(section)) {
				return i;
			}
		}
		return 0;
	}
	#region MonoBehaviour

	protected virtual void Awake() {
		if(InputManager.InputType == InputType.Pad) {
			Initialize();
		}
		InputManager.onInputTypeChanged += OnInputTypeChanged;
		// Show and hide events are hooked regardless of input type, and OnDestroy unhooks them.
		InitializeEventHandler();
	}

	protected virtual void OnDestroy() {
		Deinitialize();
		DeinitializeEventHandler();
		InputManager.onInputTypeChanged -= OnInputTypeChanged;
	}

	#endregion

	public void InitializeEventHandler() {
		Menu.Control.ControlShown += OnShow;
		Menu.Control.ControlHidden += OnHide;
	}
	public void DeinitializeEventHandler() {
		Menu.Control.ControlShown -= OnShow;
		Menu.Control.ControlHidden -= OnHide;
	}

	protected virtual void Initialize() {
	}

	protected virtual void Deinitialize() {
	}

	protected virtual void OnInputTypeChanged( InputType type ) {
		// Deinitialize runs first so a repeated Initialize does not stack a subclass's setup;
		// ShowSection then rebuilds navigation for the pad.
		Deinitialize();
		if(type == InputType.Pad) {
			Initialize();
			ShowSection();
		}
	}

	protected virtual void ShowSection() {
	}

	protected virtual void OnShow( dfControl control, bool value ) {
		currentSection = 0;
		if(InputManager.InputType == InputType.Pad) {
			ShowSection();
		}
	}

	protected virtual void OnHide( dfControl control, bool value ) {
		currentSection = 0;
	}

	public virtual void Next() {
		if(InputManager.InputType == InputType.Pad) {
			StartCoroutine(WaitForNext());
		}
	}

	IEnumerator WaitForNext() {
		yield return new WaitForEndOfFrame();
		// Waiting for the end of the frame lets other handlers claim ControlFocusUsed first;
		// setting it afterwards stops a second move in the same frame.
		if(!InputController.ControlFocusUsed && currentSection + 1 < sections.Length && sections[currentSection + 1] != null) {
			sections[++currentSection].selectedChild.Select();
			InputController.ControlFocusUsed = true;
		}
	}

	public virtual void Previous() {
		if(InputManager.InputType == InputType.Pad) {
			StartCoroutine(WaitForPrevious());
		}
	}

	public virtual void PreviousByKey() {
		// Matchmaking is exited even when a dialog is open, although the move back is then
		// dropped.
		if(_GUI._Daikon.Menu.UIHeader.instance.CurrentType == _GUI._Daikon.Menu.UIHeaderType.Matchmaking) {
			_GUI._Daikon.Menu.Play.UIPlayMenu.instance.ExitMatchmaking(true);
		}
		if(_GUI._Daikon.Popup.UITutorialDialog.instance.IsVisible || _GUI._Daikon.Popup.UIDialog.instance.IsVisible) {
			return;
		}
		Previous();
	}

	IEnumerator WaitForPrevious() {
		yield return new WaitForEndOfFrame();
		if(!InputController.ControlFocusUsed && currentSection - 1 >= 0 && sections[currentSection - 1] != null) {
			sections[--currentSection].selectedChild.Select();
			InputController.ControlFocusUsed = true;
			if(onMoveToPreviousSection != null) {
				// After the decrement, currentSection + 1 is the section just left.
				onMoveToPreviousSection(sections[currentSection + 1].selectedChild.Control);
			}
		}
	}
	public virtual void Update() {
		if(!Menu.IsVisible) {
			return;
		}
		if(InputManager.InputType == InputType.Pad) {
			if(IsPreviousButtonPressed()) {
				PreviousByKey();
			}
			if(IsNextButtonPressed()) {
				Next();
			}
		}
	}

	private bool IsPreviousButtonPressed() {
		foreach(PadController.ControllerButtons type in PreviousSectionButtonTypes) {
			if(Singleton<InputManager>.instance.padController.isPressed(type)) {
				return true;
			}
		}

		// Escape counts as previous in addition to any listed pad button.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			return true;
		}
		// Example: with an empty list, pressing DefaultPreviousButtonType returns true; with a
		// non-empty list, the default is ignored.
		return (PreviousSectionButtonTypes == null || PreviousSectionButtonTypes.Count <= 0) && Singleton<InputManager>.instance.padController.isPressed(DefaultPreviousButtonType);
	}

	private bool IsNextButtonPressed() {
		foreach(PadController.ControllerButtons type in NextSectionButtonTypes) {
			if(Singleton<InputManager>.instance.padController.isPressed(type)) {
				return true;
			}
		}
		// Space counts as next the same way Escape counts as previous.
		if(Input.GetKeyDown(KeyCode.Space)) {
			return true;
		}
		return (NextSectionButtonTypes == null || NextSectionButtonTypes.Count <= 0) && Singleton<InputManager>.instance.padController.isPressed(DefaultNextButtonType);
	}
}
