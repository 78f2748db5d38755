/*
 * Wraps a BaseInventory so that each change made through it is also queued as per-slot network
 * data. The mutating calls (SwitchSlots, AddItem, RemoveItem and Clear) forward to the inventory
 * and then rewrite the affected slots in modified, keyed by slot id. Read calls and
 * UpdateProperties only forward, so incoming updates are not queued again. GetAllSlots builds a
 * full snapshot in the same per-slot format without touching modified. With a null inventory the
 * sender is disabled, and slot recording and snapshots do nothing.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Debug;
using Assets._Inventory.New;
using Assets._Shop;
using ExitGames.Client.Photon;
using Assets._Network.Codes;

namespace Assets._Network.Sender.NewInventory
{
    public class InventorySender : IInventory<ISlot<IBaseItem>>
    {
        /// <summary>
        /// Pending slot changes map a slot id to a Hashtable holding the item id string and the
        /// count. A later change to the same slot overwrites the earlier entry, and nothing in this
        /// class clears it.
        /// </summary>
        internal Hashtable modified;
        /// <summary>
        /// This is false only when the inventory was null. In that case modified also stays null,
        /// so UpdateSlot returns before it touches modified.
        /// </summary>
        private readonly bool enabled;

        public InventorySender(BaseInventory inventory, HeroSender heroSender)
        {
            Inventory = inventory;

            if (inventory != null)
            {
                modified = new Hashtable();
                enabled = true;
            }
            else
            {
                DebugManager.LogError("Inventory is null!");
            }
        }

        public BaseInventory Inventory { get; private set; }

        public void UpdateSlot(ISlot<IBaseItem> slot)
        {
            if (!enabled)
            {
                return;
            }

            // A slot with no item is sent with an empty string as its item id, so this format
            // never carries null for it; the count is sent unchanged.
            Hashtable value = new Hashtable();
            value[(byte) SlotProperty.ItemId] = slot.ItemId != null ? slot.ItemId.Value : string.Empty;
            value[(byte) SlotProperty.Count] = slot.Count;

            modified[slot.Id] = value;
        }

        public void UpdateAllSlots()
        {
            foreach (var slot in Inventory.Slots)
            {
                UpdateSlot(slot);
            }
        }

       
        /// <summary>
        /// Reads the current state of every slot, unlike modified, which holds only the slots
        /// recorded since it was filled. A disabled sender returns an empty table.
        /// </summary>
        public Hashtable GetAllSlots()
        {
            Hashtable slotsHashtable = new Hashtable();
            if (!enabled)
            {
                return slotsHashtable;
            }

            foreach (var slot in Inventory.Slots)
            {
                Hashtable value = new Hashtable();
                value[(byte) SlotProperty.ItemId] = slot.ItemId != null ? slot.ItemId.Value : string.Empty;
                value[(byte) SlotProperty.Count] = slot.Count;

                slotsHashtable[slot.Id] = value;
            }

            return slotsHashtable;
        }

        #region IInventory<ISlot<IBaseItem>> implementation

        public int Capacity
        {
            get { return Inventory.Capacity; }
        }

        public bool SwitchSlots(ISlot<IBaseItem> slot1, ISlot<IBaseItem> slot2)
        {
            // Both slots are recorded whatever the result, so a failed switch just queues their
            // unchanged state.
            var result = Inventory.SwitchSlots(slot1, slot2);

            UpdateSlot(slot1);
            UpdateSlot(slot2);

            return result;
        }

        public ISlot<IBaseItem> AddItem(IBaseItem item)
        {
            var slot = Inventory.AddItem(item);

            // A null slot, or a slot whose Item is still null after the call, counts as a failed
            // add, and nothing is queued.
            if (slot != null && slot.Item != null)
            {
                UpdateSlot(slot);
            }
            else
            {
                DebugManager.LogWarning("Cannot add item!");
            }

            return slot;
        }

        public bool RemoveItem(int slotId)
        {
            bool result = Inventory.RemoveItem(slotId);
            // The slot is re-read after the removal and recorded even when RemoveItem returned
            // false.
            UpdateSlot(Inventory.GetSlot(slotId));

            return result;
        }

        public void Clear()
        {
            Inventory.Clear();
            // Every slot is queued, because Clear can empty any of them.
            UpdateAllSlots();
        }

        public void UpdateProperties(Hashtable hashtable)
        {
            Inventory.UpdateProperties(hashtable);
        }

        public ISlot<IBaseItem> GetSlotByItemId(Id id)
        {
            return Inventory.GetSlotByItemId(id);
        }

        public ISlot<IBaseItem> GetSlotByAcceptableItemId(Id id)
        {
            return Inventory.GetSlotByAcceptableItemId(id);
        }

        public ISlot<IBaseItem> GetSlot(int slotId)
        {
            return Inventory.GetSlot(slotId);
        }

        public List<ISlot<IBaseItem>> GetSlotsByCategory(ShopCategory shopCategory)
        {
            return Inventory.GetSlotsByCategory(shopCategory);
        }

        public List<ISlot<IBaseItem>> Slots
        {
            get { return Inventory.Slots; }
            set { Inventory.Slots = value; }
        }

        public string ToString()
        {
            return Inventory.ToString();
        }

        public void SetLastActivationTime(Id itemId, float lastActivationTime)
        {
            Inventory.SetLastActivationTime(itemId, lastActivationTime);
        }

        public float GetLastActivationTime(Id itemId)
        {
            return Inventory.GetLastActivationTime(itemId);
        }

        public ISlot<IBaseItem> CanAddItem(IBaseItem item)
        {
            return Inventory.CanAddItem(item);
        }

        public Statistics ItemStats
        {
            get { return Inventory.ItemStats; }
        } 
        
        #endregion

        #region IEventableInventory implementation

        public InventoryStatChangeHandler OnInventoryStatChanged
        {
            get { return Inventory.OnInventoryStatChanged; }
            set { Inventory.OnInventoryStatChanged = value; }
        }

        #endregion

        public IInventory<ISlot<IBaseItem>> LocalInventory
        {
            get { return Inventory; }
        }

        public bool ItemsLocked
        {
            get { return Inventory.ItemsLocked; }
            set { Inventory.ItemsLocked = value; }
        }


    }
}
