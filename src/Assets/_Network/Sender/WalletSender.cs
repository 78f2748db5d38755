/*
 * Wraps a Wallet so that each write to its four cash values first records the new value in
 * modified, keyed by WalletProperty, and then passes it on. Reads and UpdateProperties go straight
 * to the wallet, so values received from elsewhere are not recorded. GetAllSlots returns all four
 * current values as one snapshot.
 */
using Assets._Inventory.New;
using ExitGames.Client.Photon;
using Assets._Network.Codes;
using Assets._Debug;

namespace Assets._Network.Sender
{
    public class WalletSender : IWallet
    {
        /// <summary>
        /// Holds only the latest written value for each property, so repeated writes overwrite each
        /// other, and this class never clears it. It stays null when the constructor received a
        /// null wallet.
        /// </summary>
        internal Hashtable modified;
        public Wallet Wallet;

        public WalletSender(Wallet wallet)
        {
            Wallet = wallet;

            if (wallet != null)
            {
                modified = new Hashtable();
            }
            else
            {
                DebugManager.LogError("Wallet is null!");
            }
        }

        public float Cash
        {
            get { return Wallet.Cash; }

            set
            {
                modified[WalletProperty.Cash] = value;
                Wallet.Cash = value;
            }
        }

        public float TotalCash
        {
            get { return Wallet.TotalCash; }

            set
            {
                modified[WalletProperty.TotalCash] = value;
                Wallet.TotalCash = value;
            }
        }

        public float TotalCashSpend
        {
            get { return Wallet.TotalCashSpend; }

            set
            {
                modified[WalletProperty.TotalCashSpend] = value;
                Wallet.TotalCashSpend = value;
            }
        }

        public float CashIncrease
        {
            get { return Wallet.CashIncrease; }
            set
            {
                modified[WalletProperty.CashIncrease] = value;
                Wallet.CashIncrease = value;
            }
        }

        public void UpdateProperties(Hashtable hashtable)
        {
            Wallet.UpdateProperties(hashtable);
        }

        /// <summary>
        /// Reads through the getters, so the values come from the wallet at call time, not from
        /// modified.
        /// </summary>
        public object GetAllSlots()
        {
            var hashtable = new Hashtable();
            hashtable[WalletProperty.CashIncrease] = CashIncrease;
            hashtable[WalletProperty.Cash] = Cash;
            hashtable[WalletProperty.TotalCash] = TotalCash;
            hashtable[WalletProperty.TotalCashSpend] = TotalCashSpend;

            return hashtable;
        }
    }
}
