/*
 * Declares what an entity that can attack adds: its damage, whether it is blind, and the entity it
 * attacks.
 */
namespace Assets._Controllable.BasicEntity
{
    public interface IAttackerControllable : IEntityControllable
    {
        float Damage { get; }
        bool IsBlind { get; }
        IEntityControllable AttackTarget { get; set; }
    }
}
