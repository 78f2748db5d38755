namespace Assets._Network.Codes
{
    /// <summary>The keys of an inventory slot's table.</summary>
    public enum SlotProperty : byte
    {
        ItemId,
        Count
    }
}
