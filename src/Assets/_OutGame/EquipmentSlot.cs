using System;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._OutGame
{
	/// <summary>A slot of the hero on the equipment page: the control items are dropped on and the mark shown while it is empty.</summary>
	[Serializable]
	public class EquipmentSlot
	{
		public EquipmentItemType ItemType;
		public dfControl Slot;
		public dfControl Mark;
		public bool IsEquipped;
	}
}
