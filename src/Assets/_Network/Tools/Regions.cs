/*
 * Server regions that can be chosen: US and EU.
 */
namespace Assets._Network.Tools
{
    public enum Regions
    {
        US,
        EU
    }
}
