/*
 * Slots are made once, with ids 0 up to capacity minus 1. Every change goes through Set, which
 * writes one slot, recounts the held items per shop category into ItemStats and raises
 * OnInventoryStatChanged, so listeners always see totals that match the slots. AddItem finds its
 * slot through CanAddItem and GetSlotByAcceptableItemId. UpdateProperties applies slot tables
 * received as Hashtables. Activation times are kept per item id, apart from the slots.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Network.Codes;
using Assets._Shop;
using ExitGames.Client.Photon;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's items in a match, in numbered slots: an item stacks on a slot that holds the same
    /// item, else takes the first empty one, and is removed one at a time; nothing changes while
    /// the items are locked.
    /// </summary>
    public class BaseInventory : IInventory<ISlot<IBaseItem>>
    {
        /// <summary>
        /// Last activation time per item id; an id never set reads as 0.
        /// </summary>
        private readonly Dictionary<Id, float> _activationTimes = new Dictionary<Id, float>();

        public BaseInventory(int capacity)
        {
            // Slot ids equal their positions: a capacity of 3 gives slots 0, 1 and 2.
            Slots = Enumerable.Range(0, capacity).Select(i => (ISlot<IBaseItem>)new Slot(i)).ToList();
        }

        public InventoryStatChangeHandler OnInventoryStatChanged { get; set; }
        public bool ItemsLocked { get; set; }
        public List<ISlot<IBaseItem>> Slots { get; set; }
        public int Capacity { get { return Slots.Count; } }
        public Statistics ItemStats { get; } = new Statistics();

        public ISlot<IBaseItem> CanAddItem(IBaseItem item)
        {
            // A null item or locked items give null; otherwise the slot already holding this id,
            // else the first empty one, else null when every slot is full.
            return ItemsLocked || item == null ? null : GetSlotByAcceptableItemId(item.Id);
        }

        public ISlot<IBaseItem> AddItem(IBaseItem item)
        {
            // The cast relies on Slots holding Slot objects, as the constructor fills it.
            var slot = (Slot)CanAddItem(item);
            if (slot != null)
            {
                // An empty slot has count 0, so the first add gives 1; the same id again raises
                // the count by one, and the new item object replaces the old one.
                Set(slot, item, item.Id, slot.Count + 1);
            }
            return slot;
        }

        public bool RemoveItem(int slotId)
        {
            var slot = (Slot)GetSlot(slotId);
            if (ItemsLocked || slot == null || slot.Item == null)
            {
                return false;
            }
            // Removing the last one (count 1 to 0) clears both item and id, which frees the slot
            // for any item.
            int count = slot.Count - 1;
            Set(slot, count > 0 ? slot.Item : null, count > 0 ? slot.ItemId : null, count);
            return true;
        }

        public bool SwitchSlots(ISlot<IBaseItem> slot1, ISlot<IBaseItem> slot2)
        {
            var first = (Slot)slot1;
            var second = (Slot)slot2;
            if (ItemsLocked || first == null || second == null)
            {
                return false;
            }
            // Swaps item, id and count; each Set raises the stat event, so listeners are called
            // twice.
            IBaseItem item = first.Item;
            Id id = first.ItemId;
            int count = first.Count;
            Set(first, second.Item, second.ItemId, second.Count);
            Set(second, item, id, count);
            return true;
        }

        public void Clear()
        {
            foreach (Slot slot in Slots)
            {
                Set(slot, null, null, 0);
            }
        }

        /// <summary>Applies a table of slots (by slot id: item id, "" when empty, and count).</summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            // Each key must be an int slot id and each value a table with an ItemId string and a
            // Count int; other types make the casts throw.
            foreach (KeyValuePair<object, object> pair in hashtable)
            {
                var slot = (Slot)GetSlot((int)pair.Key);
                var value = (Hashtable)pair.Value;
                var id = new Id((string)value[(byte)SlotProperty.ItemId]);
                if (slot != null)
                {
                    // The item object is kept only when the id is unchanged, so a new id leaves
                    // Item null; an id whose Value is null clears ItemId, and unknown slot ids are
                    // skipped.
                    Set(slot, id == slot.ItemId ? slot.Item : null, id.Value == null ? null : id, (int)value[(byte)SlotProperty.Count]);
                }
            }
        }

        public ISlot<IBaseItem> GetSlot(int slotId)
        {
            return Slots.FirstOrDefault(s => s.Id == slotId);
        }

        public ISlot<IBaseItem> GetSlotByItemId(Id id)
        {
            return Slots.FirstOrDefault(s => s.ItemId == id);
        }

        public ISlot<IBaseItem> GetSlotByAcceptableItemId(Id id)
        {
            // The same id is tried first, so an item stacks before any empty slot is used.
            return GetSlotByItemId(id) ?? Slots.FirstOrDefault(s => s.ItemId == null);
        }

        public List<ISlot<IBaseItem>> GetSlotsByCategory(ShopCategory shopCategory)
        {
            // Empty slots are left out, since their Item is null.
            return Slots.Where(s => s.Item != null && s.Item.Category == shopCategory).ToList();
        }

        public void SetLastActivationTime(Id itemId, float lastActivationTime)
        {
            _activationTimes[itemId] = lastActivationTime;
        }

        public float GetLastActivationTime(Id itemId)
        {
            float time;
            return _activationTimes.TryGetValue(itemId, out time) ? time : 0f;
        }

        public override string ToString()
        {
            return string.Join(", ", Slots.Select(s => s.Id + ":" + (s.ItemId != null ? s.ItemId + " x" + s.Count : "-")));
        }

        private void Set(Slot slot, IBaseItem item, Id id, int count)
        {
            slot.Item = item;
            slot.ItemId = id;
            slot.Count = count;
            // Recounted from all slots every time rather than adjusted: two weapon slots and one
            // talisman give Weapon 2 and Talisman 1, and a stack of three counts once.
            ItemStats.Clear();
            foreach (IBaseItem held in Slots.Select(s => s.Item).Where(i => i != null))
            {
                ItemStats[held.Category] = (ItemStats.ContainsKey(held.Category) ? ItemStats[held.Category] : 0) + 1;
            }
            if (OnInventoryStatChanged != null)
            {
                OnInventoryStatChanged(ItemStats);
            }
        }
    }
}
