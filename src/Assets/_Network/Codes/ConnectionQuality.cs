/*
 * Connection states, rising in declared order from Disconnected to Excellent.
 */
namespace Assets._Network.Codes
{
    public enum ConnectionQuality
    {
        Disconnected,
        Interrupted,
        Weak,
        Good,
        Excellent
    }
}
