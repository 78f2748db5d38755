/*
 * The inventory contract, generic over the slot type: lookups by slot id, item id and shop
 * category; adding, removing and swapping items; applying received slot tables; and item
 * activation times. BaseInventory implements it with ISlot<IBaseItem>.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Shop;
using ExitGames.Client.Photon;

namespace Assets._Inventory.New
{
    public interface IInventory<T>
    {
        int Capacity { get; }

        List<T> Slots { get; set; }

        Statistics ItemStats { get; }

        bool SwitchSlots(T slot1, T slot2);

        T AddItem(IBaseItem item);

        T CanAddItem(IBaseItem item);

        bool RemoveItem(int slotId);

        void Clear();

        void UpdateProperties(Hashtable hashtable);

        T GetSlot(int slotId);

        T GetSlotByItemId(Id id);

        T GetSlotByAcceptableItemId(Id id);

        List<T> GetSlotsByCategory(ShopCategory shopCategory);

        void SetLastActivationTime(Id itemId, float lastActivationTime);

        float GetLastActivationTime(Id itemId);
    }
}
