/*
 * Names the buffer states; Normal is the only one.
 */
namespace Assets._Network.Codes
{
    public enum BufferState
    {
        Normal
    }
}
