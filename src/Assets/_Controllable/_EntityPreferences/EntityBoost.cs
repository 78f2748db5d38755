using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    /// <summary>
    /// Changes one stat or state of the entity it is handed to by val for activeTime seconds. The
    /// entity keeps a copy, so a skill may reuse one boost with new values. Handing the same boost
    /// (or one with the same id) again adds a stack up to maxStacks, else renews the oldest.
    /// </summary>
    public class EntityBoost
    {
        public float val;
        public bool isPositive;
        public BoostType type;
        public float activeTime;
        public string name;
        public int id;
        public int maxStacks;

        private EntityBoost _source;

        public EntityBoost(float val, bool isPositive, BoostType type, float activeTime, IAttackerControllable owner, Skill skill, string name = null, int id = -1, int maxStacks = 1)
        {
            this.val = val;
            this.isPositive = isPositive;
            this.type = type;
            this.activeTime = activeTime;
            this.name = name;
            this.id = id;
            this.maxStacks = maxStacks;
            Owner = owner;
            Skill = skill;
        }

        public IAttackerControllable Owner { get; private set; }

        public Skill Skill { get; private set; }

        public string Name
        {
            get { return name; }
        }

        /// <summary>When a boost an entity holds runs out.</summary>
        public float EndTime { get; private set; }

        internal EntityBoost Apply()
        {
            var copy = (EntityBoost)MemberwiseClone();
            copy._source = this;
            copy.EndTime = Time.time + activeTime;
            return copy;
        }

        internal bool IsCopyOf(EntityBoost boost)
        {
            return _source == boost || (boost.id != -1 && id == boost.id);
        }
    }
}
