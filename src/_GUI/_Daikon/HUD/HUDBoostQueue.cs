/*
 * SelectEntity moves the boost subscriptions from the previous entity to the new one and rebuilds
 * the list at once. Every receive or remove rebuilds the whole list from LocalEntity.Boosts,
 * ignoring which boost changed.
 */
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;

namespace _GUI._Daikon.HUD
{
    /// <summary>The boosts of the selected entity: an item (the icon of the boost's skill) each.</summary>
    public class HUDBoostQueue : HUDElement
    {
        public dfTextureSprite itemPrefab;

        public IEntityControllable SelectedEntity { get; private set; }

        public void SelectEntity(IEntityControllable entity)
        {
            if (SelectedEntity != null)
            {
                SelectedEntity.Controller.onBoostRecieve -= OnBoostsChange;
                SelectedEntity.Controller.onBoostRemove -= OnBoostsChange;
            }
            SelectedEntity = entity;
            // A null entity throws here, after the old subscriptions are already removed.
            SelectedEntity.Controller.onBoostRecieve += OnBoostsChange;
            SelectedEntity.Controller.onBoostRemove += OnBoostsChange;
            OnBoostsChange(null);
        }

        private void OnBoostsChange(EntityBoost changed)
        {
            // Removes every item before adding one per current boost, so no stale item stays.
            Control.Clear();
            foreach (EntityBoost boost in SelectedEntity.LocalEntity.Boosts)
            {
                var item = (dfTextureSprite)Control.AddPrefab(itemPrefab.gameObject);
                // A boost with no skill gets an item without a texture.
                item.Texture = boost.Skill == null ? null : boost.Skill.Icon;
                item.gameObject.SetActive(true);
            }
        }
    }
}
