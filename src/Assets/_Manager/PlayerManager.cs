using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;

namespace Assets._Manager
{
    /// <summary>The local player's hero, its team and the enemy team, and the dispatcher of its commands.</summary>
    public class PlayerManager : Singleton<PlayerManager>
    {
        private IHeroControllable _localHero;

        public static InputDispatcher InputDispatcher { get; private set; }

        public IHeroControllable LocalHero
        {
            get { return _localHero; }
            set
            {
                _localHero = value;
                InputDispatcher = value == null ? null : new InputDispatcher(value.Id);
            }
        }

        public IEnumerable<IHeroControllable> LocalPlayerTeam => Heroes.Where(h => h.EntityTeam == _localHero.EntityTeam);

        public IEnumerable<IHeroControllable> LocalPlayerEnemyTeam => Heroes.Where(h => h.EntityTeam != _localHero.EntityTeam);

        private static IEnumerable<IHeroControllable> Heroes => Singleton<EntityManager>.instance.GetEntitiesOfType(EType.Hero).Cast<IHeroControllable>();
    }
}
