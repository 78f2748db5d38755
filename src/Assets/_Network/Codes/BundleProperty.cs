/*
 * Names the values kept in a bundle and sent between players.
 */
namespace Assets._Network.Codes
{
    public enum BundleProperty
    {
        YenCageHits,
        ActivatorChange,
        GlobalRespawnTimeLeft
    }
}
