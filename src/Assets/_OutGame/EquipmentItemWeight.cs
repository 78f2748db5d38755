namespace Assets._OutGame
{
	/// <summary>How heavy an item is; a hero's style decides which weights it can wear.</summary>
	public enum EquipmentItemWeight
	{
		None,
		Light,
		Medium,
		Hard,
		LightNMedium,
		MediumNHard
	}
}
