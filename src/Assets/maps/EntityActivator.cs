using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;

namespace Assets.maps
{
	/// <summary>
	/// A power-up of the map: the first hero to reach it gets its boost, and it goes inactive until
	/// it is put on the map again.
	/// </summary>
	public class EntityActivator : Entity
	{
		public BoostType boostType = BoostType.MSpeed;
		public float boostValue = 1f;
		public float boostDuration = 10f;

		protected override void Awake()
		{
			isTargetable = false;
			base.Awake();
		}

		protected override void Update()
		{
			base.Update();
			if (!Controller.IsEntityMaster)
			{
				return;
			}
			foreach (Entity hero in Singleton<EntityManager>.instance.GetEntitiesOfType(EType.Hero))
			{
				if (hero.State != EntityState.Dead && hero.HasInRange(this, radius + hero.Radius))
				{
					hero.Controller.HandleEntityBoost(new EntityBoost(boostValue, true, boostType, boostDuration, (IAttackerControllable)hero, null, name));
					Active = false;
					return;
				}
			}
		}
	}
}
