/*
 * Entity states; Dead blocks hits, boosts, casting and controller updates.
 */
namespace Assets._Controllable.BasicEntity
{
    public enum EntityState
    {
        Idle,
        Run,
        Attack,
        Cast,
        Dead
    }
}
