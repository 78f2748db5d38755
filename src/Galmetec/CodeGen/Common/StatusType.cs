namespace Galmetec.CodeGen.Common
{
    /// <summary>Where a purchase stands in the server's verification.</summary>
    public enum StatusType
    {
        Pending,
        Verified,
        Failed
    }
}
