namespace Assets._Network.Codes
{
    /// <summary>The keys of an entity's table of properties sent over the network.</summary>
    public enum EntityProperty : byte
    {
        Position,
        LostLife,
        State,
        MoveTarget,
        AttackTarget,
        Lane,
        Waypoint,
        Scale,
        Commands,
        LookAtPosition,
        Active,
        Wallet,
        Inventory,
        OwnerID = 35
    }
}
