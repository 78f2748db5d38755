namespace Assets._OutGame._GUI._Daikon.Popup
{
	/// <summary>The dialog under the name the equipment page gives it (see Menu.Profile.UICharacterMenuPage here).</summary>
	public class UIDialog : global::_GUI._Daikon.Popup.UIDialog
	{
	}
}
