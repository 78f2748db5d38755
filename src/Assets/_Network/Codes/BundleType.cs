namespace Assets._Network.Codes
{
    /// <summary>The map scripts that share their values in a bundle of their own.</summary>
    public enum BundleType
    {
        Tutorial_PowerUp
    }
}
