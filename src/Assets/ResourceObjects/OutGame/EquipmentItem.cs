using System;
using Galmetec.ServerEngine.Client.Model;

namespace Assets.ResourceObjects.OutGame
{
	/// <summary>An equipment item's definition, with its texts in the loaded language.</summary>
	[Serializable]
	public class EquipmentItem
	{
		public string DefId;
		public EquipmentItemType ItemType;
		public EquipmentItemProficiencyTier ProficiencyTier;
		public string LocalizedItemName;
		public string LocalizedDescription;
		public string LocalizedItemType;
		public string LocalizedProficiencyTier;
	}
}
