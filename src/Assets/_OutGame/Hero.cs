using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;

namespace Assets._OutGame
{
	/// <summary>
	/// A hero of the menus out of the match: its definition and, from the player's profile, whether
	/// the player owns it and the items it wears. Equipping takes the item out of the inventory (the
	/// item of that type it wore goes back) and tells the server, whose answer raises the events.
	/// </summary>
	public class Hero
	{
		public event Action<Item> OnEquipmentItemAddRecieve;

		public event Action<Item> OnEquipmentItemRemoveRecieve;

		public Hero(HeroInitValues values)
		{
			HeroInitDataValues = values;
		}

		public HeroInitValues HeroInitDataValues { get; private set; }

		public string HeroDefId
		{
			get { return HeroInitDataValues.entityName; }
		}

		/// <summary>Whether the hero is in the game (some definitions only serve skills).</summary>
		public bool IsAvailable
		{
			get { return HeroInitDataValues.isUsedInGame; }
		}

		public EquipmentItemProficiencyTier LockedEquipmentProficiencyTier
		{
			get { return HeroInitDataValues.equipmentProficiencyTier; }
		}

		public bool IsOwned
		{
			get { return Profile != null && Profile.Heroes != null && Profile.Heroes.ContainsKey(HeroDefId); }
		}

		public IEnumerable<Item> EquippedItems
		{
			get { return IsOwned ? Profile.Heroes[HeroDefId] : Enumerable.Empty<Item>(); }
		}

		private static UserProfile Profile
		{
			get { return ServiceManager.OutGameUserProfile; }
		}

		public string GetEntityName()
		{
			return string.IsNullOrEmpty(HeroInitDataValues.LocalizedEntityName) ? HeroDefId : HeroInitDataValues.LocalizedEntityName;
		}

		public bool HasItem(Item item)
		{
			return EquippedItems.Contains(item);
		}

		public void AddEquipmentItem(Item item)
		{
			List<Item> worn = Profile.Heroes[HeroDefId];
			Item previous = worn.FirstOrDefault(i => i.ItemType == item.ItemType);
			if (previous != null)
			{
				worn.Remove(previous);
				Profile.Inventory.Items.Add(previous);
			}
			Profile.Inventory.Items.Remove(item);
			Profile.Inventory.OverflowItems.Remove(item);
			item.IsInOverflow = false;
			worn.Add(item);
			Profile.Inventory.RefreshGrids();
			Send(item, true);
		}

		/// <summary>Without notifyServer the item is only taken off (the server has already dropped it).</summary>
		public void RemoveEquipmentItem(Item item, bool notifyServer)
		{
			Profile.Heroes[HeroDefId].Remove(item);
			if (notifyServer)
			{
				if (!Profile.Inventory.Items.Contains(item))
				{
					Profile.Inventory.Items.Add(item);
				}
				Profile.Inventory.RefreshGrids();
				Send(item, false);
			}
		}

		private void Send(Item item, bool equip)
		{
			int userId = Profile.UserId;
			string heroDefId = HeroDefId;
			PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(new AsyncTask
			{
				TaskMethod = () => PersistentSingleton<ServiceManager>.instance.UserService.EquipItem(userId, heroDefId, item.Id, equip),
				Callback = (result, task) =>
				{
					Action<Item> received = equip ? OnEquipmentItemAddRecieve : OnEquipmentItemRemoveRecieve;
					if (result is bool && (bool)result && received != null)
					{
						received(item);
					}
				}
			});
		}
	}
}
