namespace Assets._OutGame._GUI._Daikon.Menu.Profile
{
	/// <summary>The character menu under the name the equipment page gives it (see UICharacterMenuPage here); the scene's character menu is of this type.</summary>
	public class UICharacterMenu : global::_GUI._Daikon.Menu.Profile.UICharacterMenu
	{
	}
}
