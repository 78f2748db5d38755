using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.BasicEntity;

namespace Assets._Network.Sender
{
    /// <summary>A hero's sender.</summary>
    public class HeroSender : MoverSender
    {
        public HeroSender(Hero hero) : base(hero)
        {
        }
    }
}
