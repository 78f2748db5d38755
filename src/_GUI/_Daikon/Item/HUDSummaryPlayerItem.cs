/*
 * Fills one player row of a match summary: avatar, name, kills plus assists, deaths, level, three
 * build item icons and an add-friend button. Init with a live hero keeps a reference so Refresh
 * can later re-read score, level and inventory. Init with a HeroSummaryContainer takes a one-off
 * snapshot whose item icons are already chosen, and Refresh ignores it unless a live hero was set
 * earlier. The add-friend button sends a contact invite through the shared XmppClient and then
 * hides itself.
 */
namespace _GUI._Daikon.Item
{
    using System.Collections.Generic;
    using Assets._Controllable.BasicEntity;
    using Assets._Inventory.New;
    using Assets._Manager;
    using Assets._Shop;

    using UnityEngine;

    using Assets._Client;

    public class HUDSummaryPlayerItem : MonoBehaviour
    {
        public dfTextureSprite avatar;

        public dfSprite avatarBackground;

        public dfSprite avatarBackgroundHighlighted;

        public Color32 HighlightedPlayerName;

        public Color32 HighlightedPlayerNameBottom;

        public dfLabel playerName;

        public dfLabel killsLabel;

        public dfLabel deathsLabel;

        public dfLabel levelLabel;

        public dfTextureSprite itemBuild1;

        public dfTextureSprite itemBuild2;

        public dfTextureSprite itemBuild3;

        public dfButton AddFriendButton;

        private IHeroControllable hero;

        /// <summary>
        /// -1 means not yet shown; Refresh compares against these cached values so labels are
        /// rewritten only when a stat changes.
        /// </summary>
        private int kills = -1;

        private int deaths = -1;

        private int level = -1;

        private string heroName = string.Empty;

        private string _playerName = string.Empty;

        public void Awake()
        {
            if (AddFriendButton != null)
            {
                AddFriendButton.Click += OnAddFriendClick;
            }
        }

        public void Init(IHeroControllable hero)
        {
            if (hero == null)
            {
                return;
            }

            heroName = hero.EntityName;

            if (AddFriendButton != null)
            {
                // No invite is offered for the player's own hero, for someone already in contacts,
                // or for someone already invited.
                if (hero.EntityName == PlayerAccount.PlayerName
                    || PersistentSingleton<XmppClient>.instance.HasUserInContacts(heroName)
                    || PersistentSingleton<XmppClient>.instance.IsUserInvitedToFriends(heroName))
                {    
                    AddFriendButton.Hide();
                }
            }

            this.hero = hero;

            this.avatar.Texture = hero.Icon;

            // The kills column counts assists too: 3 kills and 5 assists show as 8.
            this.kills = hero.Score.Kills + hero.Score.Assists;
            this.killsLabel.Text = this.kills.ToString();

            this.deaths = hero.Score.Deaths;
            this.deathsLabel.Text = this.deaths.ToString();
            
            this.level = hero.Lvl;
            this.levelLabel.Text = this.level.ToString();

            this.playerName.Text = hero.EntityName;
            this._playerName = hero.EntityName;

            this.RefreshItems();
        }

        private void OnAddFriendClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Invites by the name stored at Init, so the invite goes to whoever this row last
            // showed.
            PersistentSingleton<XmppClient>.instance.Invite(_playerName);
            AddFriendButton.Hide();
        }

        public void Init(HeroSummaryContainer hero, bool isMultiplayer, bool isBot)
        {
            if (hero == null)
            {
                return;
            }

            heroName = hero.PlayerName;
            
            // Reads heroName, so it must follow the assignment above; only this Init path
            // highlights the local player's row.
            HighlightLocalPlayer();

            // Single-player matches, bots and the player's own row never get an add-friend button.
            if (!isMultiplayer || isBot || hero.PlayerName == PlayerAccount.PlayerName)
            {
                if (AddFriendButton != null)
                {
                    AddFriendButton.Hide();
                }
            }

            // A failed texture lookup is swallowed, leaving whatever avatar texture the sprite
            // already had.
            try
            {
                this.avatar.Texture = TextureManager.instance.GetTexture(hero.Icon);
            }
            catch (System.Exception)
            {
            }

            this.kills = hero.Kills + hero.Assists;
            this.killsLabel.Text = this.kills.ToString();

            this.deaths = hero.Deaths;
            this.deathsLabel.Text = this.deaths.ToString();

            this.level = hero.Lvl;
            this.levelLabel.Text = this.level.ToString();

            this.playerName.Text = hero.PlayerName;
            _playerName = hero.PlayerName;

            // Slot mapping matches RefreshItems: damage goes to itemBuild1, defense to itemBuild2,
            // power to itemBuild3.
            ShowIconForSummaryContainer(hero.defenseSlotIcon, this.itemBuild2);

            ShowIconForSummaryContainer(hero.damageSlotIcon, this.itemBuild1);

            ShowIconForSummaryContainer(hero.powerSlotIcon, this.itemBuild3);
        }

        private void HighlightLocalPlayer()
        {
            if (PlayerManager.instance.PlayerName == heroName)
            {
                avatarBackgroundHighlighted.Show();

                playerName.Color = HighlightedPlayerName;
                playerName.BottomColor = HighlightedPlayerNameBottom;

                avatarBackground.Hide();
            }
            else
            {
                avatarBackground.Show();
                avatarBackgroundHighlighted.Hide();
            }
        }

        private void ShowIconForSummaryContainer(Texture2D Icon, dfTextureSprite itemBuildTexture)
        {
            if (Icon != null)
            {
                itemBuildTexture.Show();
                itemBuildTexture.Texture = Icon;
            }
            else
            {
                itemBuildTexture.Hide();
            }
        }
        
        public void Refresh()
        {
            // Rows built from a summary snapshot have no live hero, so there is nothing to
            // re-read.
            if (this.hero == null)
            {
                return;
            }

            if (this.kills != this.hero.Score.Kills + this.hero.Score.Assists)
            {
                this.kills = this.hero.Score.Kills + this.hero.Score.Assists;
                this.killsLabel.Text = this.kills.ToString();
            }

            if (this.deaths != this.hero.Score.Deaths)
            {
                this.deaths = this.hero.Score.Deaths;
                this.deathsLabel.Text = this.deaths.ToString();
            }

            if (this.level != this.hero.Lvl)
            {
                this.level = this.hero.Lvl;
                this.levelLabel.Text = this.level.ToString();
            }

            this.RefreshItems();
        }

        private void RefreshItems()
        {
            // Each category collapses to one icon, its highest-tier item; weapon, garment and
            // talisman go to itemBuild1, itemBuild2 and itemBuild3.
            List<ISlot<IBaseItem>> weaponSlots = this.hero.Inventory.GetSlotsByCategory(ShopCategory.Weapon);
            List<ISlot<IBaseItem>> garmentSlots = this.hero.Inventory.GetSlotsByCategory(ShopCategory.Garment);
            List<ISlot<IBaseItem>> talismanSlots = this.hero.Inventory.GetSlotsByCategory(ShopCategory.Talisman);

            this.SetBuildItemTexture(garmentSlots, this.itemBuild2);
            this.SetBuildItemTexture(weaponSlots, this.itemBuild1);
            this.SetBuildItemTexture(talismanSlots, this.itemBuild3);
        }

        /// <summary>
        /// Scans in slot order and keeps an item only when its tier is strictly higher than the
        /// best so far, so the first of several equal-tier items wins. With an empty slot followed
        /// by items of tiers B, C, C (C highest), the first C's icon is returned. An empty list, or
        /// one with no item above ItemTier.None, returns null.
        /// </summary>
        public static Texture2D GetMaxTierItemIcon(List<ISlot<IBaseItem>> slots)
        {
            IBaseItem mx = null;
            ItemTier tierMx = ItemTier.None;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Item != null && slots[i].Item.ItemTier > tierMx)
                {
                    tierMx = slots[i].Item.ItemTier;
                    mx = slots[i].Item;
                }
            }

            if (tierMx != ItemTier.None)
            {
                return mx.Icon;
            }

            return null;
        }

        private void SetBuildItemTexture(List<ISlot<IBaseItem>> slots, dfTextureSprite itemBuildTexture)
        {
            Texture2D Icon = GetMaxTierItemIcon(slots);

            // A null icon hides the sprite, so an empty category shows nothing.
            if (Icon != null)
            {
                itemBuildTexture.Show();
                itemBuildTexture.Texture = Icon;
            }
            else
            {
                itemBuildTexture.Hide();
            }
        }
    }
}
