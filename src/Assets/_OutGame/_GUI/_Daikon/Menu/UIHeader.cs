namespace Assets._OutGame._GUI._Daikon.Menu
{
	/// <summary>The header under the name the equipment page gives it (see Menu.Profile.UICharacterMenuPage here).</summary>
	public class UIHeader : global::_GUI._Daikon.Menu.UIHeader
	{
	}
}
