/*
 * Joins a spawn's, a mover's and an attacker's members, adding none.
 */
namespace Assets._Controllable.BasicEntity
{
    public interface IMovingSpawnControllable : ISpawnControllable, IMoverControllable, IAttackerControllable
    {
    }
}
