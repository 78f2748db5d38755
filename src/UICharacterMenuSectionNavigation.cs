/*
 * Lets a gamepad cycle the character menu's three filter checkboxes with LB and RB. Initialize
 * collects the left, middle and right filters in that order, and that order sets the index.
 * ShowSection syncs the index with whichever checkbox is checked. Previous and Next step the
 * index, wrapping at both ends, and check the filter they land on.
 */
using _GUI._Daikon.Menu.Profile;
using System.Collections.Generic;
using UnityEngine;

public class UICharacterMenuSectionNavigation : UISectionNavigation
{
    private UICharacterMenu characterMenu;

    /// <summary>
    /// Looks up UICharacterMenu on the same object on first access and caches it.
    /// </summary>
    public UICharacterMenu CharacterMenu
    {
        get
        {
            if (this.characterMenu == null)
                this.characterMenu = this.GetComponent<UICharacterMenu>();
            return this.characterMenu;
        }
    }

    private List<dfCheckbox> filterPanelButtons;
    private int currentPanel;

    protected override void Initialize()
    {
        base.Initialize();
        this.filterPanelButtons = new List<dfCheckbox>();
        this.filterPanelButtons.Add(this.CharacterMenu.filterPanel.leftFilter);
        this.filterPanelButtons.Add(this.CharacterMenu.filterPanel.middleFilter);
        this.filterPanelButtons.Add(this.CharacterMenu.filterPanel.rightFilter);
    }

    /// <summary>
    /// If no filter is checked, currentPanel keeps its earlier value; it starts at 0.
    /// </summary>
    protected override void ShowSection()
    {
        base.ShowSection();
        for (int index = 0; index < this.filterPanelButtons.Count; ++index)
        {
            if (this.filterPanelButtons[index].IsChecked)
            {
                this.currentPanel = index;
                break;
            }
        }
    }

    public override void Previous()
    {
        // Wraps from the first filter to the last; with three filters, Previous at index 0 moves
        // to index 2.
        if (this.currentPanel - 1 >= 0)
        {
            this.filterPanelButtons[--this.currentPanel].IsChecked = true;
        }
        else
        {
            this.currentPanel = this.filterPanelButtons.Count - 1;
            this.filterPanelButtons[this.currentPanel].IsChecked = true;
        }
    }

    public override void Next()
    {
        // Wraps from the last filter back to the first, so index 2 moves to 0.
        if (this.currentPanel + 1 < this.filterPanelButtons.Count)
        {
            this.filterPanelButtons[++this.currentPanel].IsChecked = true;
        }
        else
        {
            this.currentPanel = 0;
            this.filterPanelButtons[this.currentPanel].IsChecked = true;
        }
    }

    public override void Update()
    {
        // Does nothing while the menu is hidden or the input type is not Pad.
        if (!this.CharacterMenu.IsVisible || InputManager.InputType != InputType.Pad)
            return;
        // LB and RB are checked separately, so pressing both in one frame steps back and then
        // forward, which ends on the starting filter.
        if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LB))
            this.Previous();
        if (!Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RB))
            return;
        this.Next();
    }
}
