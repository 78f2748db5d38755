using Assets._Common;

namespace Assets._Inventory.New
{
    /// <summary>A slot of an inventory: the item in it (null when empty) and how many.</summary>
    public interface ISlot<TItem>
    {
        int Id { get; }

        Id ItemId { get; }

        int Count { get; }

        TItem Item { get; }
    }
}
