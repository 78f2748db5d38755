/// <summary>The names of the game's stored settings.</summary>
public enum PrefsKeys
{
    ArmorSalvagePopup
}
