using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace _GUI._Daikon.Item
{
    /// <summary>
    /// An entity's bar in the world: its life on channel 0, a background trailing after a loss,
    /// and whether the entity is an enemy of the local player.
    /// </summary>
    public class EntityHUDItem : MonoBehaviour
    {
        public GUIHeroProgressBar progressBar;

        public IEntityControllable Owner;

        private float _maxHP;

        private bool _isEnemy;

        public virtual float MaxHP
        {
            get { return _maxHP; }
            set { _maxHP = value; }
        }

        public virtual bool IsEnemy
        {
            get { return _isEnemy; }
            set { _isEnemy = value; }
        }

        protected virtual void Update()
        {
            if (Owner == null)
            {
                return;
            }
            if (MaxHP != Owner.MaxLife)
            {
                MaxHP = Owner.MaxLife;
            }
            float hp = Owner.Life / Owner.MaxLife;
            progressBar.SetProgress(0, hp, Mathf.Max(hp, Mathf.Lerp(progressBar.GetBcgProgress(0), hp, Time.deltaTime * 1.5f)));
        }
    }
}
