namespace Assets._OutGame._GUI._Daikon.Menu.Profile
{
	/// <summary>
	/// Inside namespace Assets._OutGame the equipment page names the GUI types as _GUI._Daikon...,
	/// which C# looks up here (under Assets._OutGame) before anywhere else; the types of this
	/// namespace are the game's GUI types under that name.
	/// </summary>
	public class UICharacterMenuPage : global::_GUI._Daikon.Menu.Profile.UICharacterMenuPage
	{
	}
}
