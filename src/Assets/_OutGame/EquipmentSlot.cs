using System;
using System.Linq;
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

		/// <summary>Taken while an equipped item of the page is in it.</summary>
		public bool IsEquipped
		{
			get { return EquipmentMenu.instance.InventoryDragableItems.Any(item => item.IsEquipped && item.equippedSlot == this); }
		}
	}
}
