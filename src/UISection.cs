/*
 * Groups the UISectionControls beneath one object and remembers which of them was selected last.
 * While input comes from a pad, it subscribes to each control's onSelect. A selection records the
 * control as selectedChild and tells the nearest ancestor UISectionNavigation that this section is
 * current. An input type change unsubscribes and, for a pad, subscribes again.
 */
using UnityEngine;

public class UISection : MonoBehaviour {
	public UISectionControl selectedChild;
	[HideInInspector] public UISectionControl[] sectionControls;

	protected UISectionNavigation sectionNavigation;

	#region MonoBehaviour

	void Awake() {
		if(InputManager.InputType == InputType.Pad) {
			Initialize();
		}
		InputManager.onInputTypeChanged += OnInputTypeChanged;
	}
	void OnDestroy() {
		Deinitialize();
		InputManager.onInputTypeChanged -= OnInputTypeChanged;
	}

	void OnInputTypeChanged (InputType type) {
		Deinitialize();
		if(type == InputType.Pad) {
			Initialize();
		}
	}

	#endregion

	/// <summary>
	/// The search starts at the parent, so a navigation on this object itself is not found; the
	/// result is null at the root.
	/// </summary>
	public static UISectionNavigation FindParentNavigation(Transform t) {
		if(t == null || t.parent == null) {
			return null;
		}
		UISectionNavigation sectionNavigation = t.parent.GetComponent<UISectionNavigation>();
		if(sectionNavigation) {
			return sectionNavigation;
		} else {
			return FindParentNavigation(t.parent);
		}
	}

	public virtual void Initialize() {
		sectionNavigation = FindParentNavigation(transform);
		sectionControls = GetComponentsInChildren<UISectionControl>();
		foreach(UISectionControl sectionControl in sectionControls) {
			sectionControl.onSelect += OnControlSelect;
		}
	}

	/// <summary>
	/// sectionControls is null until Initialize has run; calling this before a repeated Initialize
	/// keeps handlers from being added twice.
	/// </summary>
	public virtual void Deinitialize() {
		if(sectionControls == null) {
			return;
		}
		foreach(UISectionControl sectionControl in sectionControls) {
			sectionControl.onSelect -= OnControlSelect;
		}
	}

	void OnControlSelect( dfControl sectionControl ) {
		if(sectionNavigation) {
			// GetSectionIndex returns 0 for a section it does not list, so such a section is
			// treated as the first.
			sectionNavigation.CurrentSection = sectionNavigation.GetSectionIndex(this);
		}
		selectedChild = sectionControl.GetComponent<UISectionControl>();
	}
}
