namespace Assets._Controllable.BasicEntity
{
    /// <summary>The kind of an entity; MOBA stands for heroes and minions when entities are looked up.</summary>
    public enum EType : byte
    {
        Spawn,
        Hero,
        Tower,
        Minion,
        Vendor,
        MOBA
    }
}
