/*
 * Shows a reagent amount: SetValue stores the number and labels it "+N", leaving the label blank
 * for zero.
 */
using UnityEngine;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Champion;
using Galmetec.ServerEngine.Client.Model;

public class UIReagent : UIElement
{
	public ReagentType ReagentType;
	public dfLabel LabelValue;
	[HideInInspector]
	public int value;

	public void SetValue(int value)
	{
		this.value = value;
		LabelValue.Text = value == 0 ? string.Empty : "+" + value;
	}
}
