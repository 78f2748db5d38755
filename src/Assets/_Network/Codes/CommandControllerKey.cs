namespace Assets._Network.Codes
{
    /// <summary>The keys of a hero command's table that the hero's controller reads.</summary>
    public enum CommandControllerKey : byte
    {
        CommandIndex = 20,
        VendorId,
        ItemId,
        ItemSlot,
        Direction,
        JoystickPressed
    }
}
