/*
 * Syncs a hero with its wallet and inventory on top of the mover's properties. Each of these keeps
 * its own change table; when the hero's changes are taken, non-empty tables are moved into the
 * hero's table as nested entries under Wallet and Inventory. A full snapshot nests each slot table
 * in the same way, and a received nested table is given to that sender's UpdateProperties. The
 * constructor replaces the hero's wallet and inventory with their senders, so changes made through
 * the hero are recorded.
 */
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using Assets._Network.Sender.NewInventory;
using ExitGames.Client.Photon;

namespace Assets._Network.Sender
{
    /// <summary>
    /// A hero's sender: the hero's wallet and inventory go through their senders (one pair per
    /// hero, shared by any other sender of it), whose recorded changes and full tables it sends
    /// with the mover's properties.
    /// </summary>
    public class HeroSender : MoverSender
    {
        private readonly WalletSender _wallet;
        private readonly InventorySender _inventory;

        public HeroSender(Hero hero) : base(hero)
        {
            // An existing WalletSender is reused, so a second HeroSender for the same hero shares
            // it; otherwise the wallet must be a Wallet for the cast.
            hero.Wallet = _wallet = hero.Wallet as WalletSender ?? new WalletSender((Wallet)hero.Wallet);
            // The inventory is wrapped the same way and is given this sender; it must be a
            // BaseInventory.
            hero.Inventory = _inventory = hero.Inventory as InventorySender ?? new InventorySender((BaseInventory)hero.Inventory, this);
        }

        protected override void RecordChanges()
        {
            base.RecordChanges();
            Record(EntityProperty.Wallet, ref _wallet.modified);
            Record(EntityProperty.Inventory, ref _inventory.modified);
        }

        /// <summary>
        /// By ref, so the sub-sender's field itself gets a new empty table while the filled one
        /// moves into modified under the property.
        /// </summary>
        private void Record(EntityProperty property, ref Hashtable recorded)
        {
            // Empty tables are skipped, so a quiet wallet or inventory adds no entry.
            if (recorded.Count > 0)
            {
                modified[property] = recorded;
                recorded = new Hashtable();
            }
        }

        public override void GetAllProperties(Hashtable toSendHashtable)
        {
            base.GetAllProperties(toSendHashtable);
            toSendHashtable[EntityProperty.Wallet] = _wallet.GetAllSlots();
            toSendHashtable[EntityProperty.Inventory] = _inventory.GetAllSlots();
        }

        protected override void Apply(EntityProperty property, object value)
        {
            base.Apply(property, value);
            if (property == EntityProperty.Wallet)
            {
                // The value must be the nested Hashtable made by Record or GetAllSlots.
                _wallet.UpdateProperties((Hashtable)value);
            }
            else if (property == EntityProperty.Inventory)
            {
                _inventory.UpdateProperties((Hashtable)value);
            }
        }
    }
}
