/*
 * Lists the sides an entity can be on, with None meaning no side.
 */
namespace Assets._Client
{
    public enum Team
    {
        None,
        West,
        East
    }
}
