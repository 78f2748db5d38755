/*
 * One inventory slot: a fixed id plus the held item id, count and item, which only code in the
 * same assembly can change.
 */
using Assets._Common;

namespace Assets._Inventory.New
{
    public class Slot : ISlot<IBaseItem>
    {
        public Slot(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
        public Id ItemId { get; internal set; }
        public int Count { get; internal set; }
        public IBaseItem Item { get; internal set; }
    }
}
