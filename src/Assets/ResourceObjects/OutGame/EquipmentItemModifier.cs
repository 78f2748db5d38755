using System;

namespace Assets.ResourceObjects.OutGame
{
	/// <summary>A modifier of an equipment item, named in the loaded language.</summary>
	[Serializable]
	public class EquipmentItemModifier
	{
		public string ModifierDefId;
		public string Name;
	}
}
