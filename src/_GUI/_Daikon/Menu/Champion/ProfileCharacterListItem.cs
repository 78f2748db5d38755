/*
 * Init must run first, since every other member reads OutGameHero. UpdateAvailability re-reads
 * ownership, so it must be called again to show a change. The three style checks count a combined
 * style for both of its parts; for example, RangerNCaster is both a range hero and a power user.
 */
using Assets._OutGame;
using UnityEngine;

namespace _GUI._Daikon.Menu.Champion
{
    /// <summary>A hero's card in the profile's hero grid: its name, and a lock while the player doesn't own it.</summary>
    public class ProfileCharacterListItem : MonoBehaviour
    {
        public dfControl characterButton;

        public dfLabel nameLabel;

        public dfControl lockMark;

        public Hero OutGameHero { get; private set; }

        public bool IsAvailable { get; private set; }

        public void Init(Hero hero)
        {
            OutGameHero = hero;
            nameLabel.Text = hero.GetEntityName();
            UpdateAvailability();
        }

        public void UpdateAvailability()
        {
            IsAvailable = OutGameHero.IsOwned;
            // The lock shows only while the hero is not owned.
            lockMark.IsVisible = !IsAvailable;
        }

        /// <summary>The glow is the renderer's effect; there is nothing to reset here.</summary>
        public void ResetGlow()
        {
        }

        public void Show()
        {
            // Needs a dfControl on the same GameObject; without one, GetComponent returns null and
            // this throws.
            GetComponent<dfControl>().Show();
        }

        public void Hide()
        {
            GetComponent<dfControl>().Hide();
        }

        /// <summary>
        /// True for Caster and for both styles that combine Caster.
        /// </summary>
        public bool IsHeroUsingPower()
        {
            HeroStyle style = OutGameHero.HeroInitDataValues.style;
            return style == HeroStyle.Caster || style == HeroStyle.RangerNCaster || style == HeroStyle.WarriorNCaster;
        }

        /// <summary>
        /// True for Ranger and for both styles that combine Ranger.
        /// </summary>
        public bool IsHeroRange()
        {
            HeroStyle style = OutGameHero.HeroInitDataValues.style;
            return style == HeroStyle.Ranger || style == HeroStyle.RangerNCaster || style == HeroStyle.WarriorNRanger;
        }

        public bool IsHeroMelee()
        {
            HeroStyle style = OutGameHero.HeroInitDataValues.style;
            return style == HeroStyle.Warrior || style == HeroStyle.WarriorNRanger || style == HeroStyle.WarriorNCaster;
        }
    }
}
