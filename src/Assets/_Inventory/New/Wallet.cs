using Assets._Network.Codes;
using ExitGames.Client.Photon;

namespace Assets._Inventory.New
{
    /// <summary>A hero's gold in a match: what it holds, its totals earned and spent, and its increase.</summary>
    public class Wallet : IWallet
    {
        public float Cash { get; set; }
        public float TotalCash { get; set; }
        public float TotalCashSpend { get; set; }
        public float CashIncrease { get; set; }

        /// <summary>Takes the values that the table holds (keyed by WalletProperty).</summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            Cash = (float)(hashtable[WalletProperty.Cash] ?? Cash);
            TotalCash = (float)(hashtable[WalletProperty.TotalCash] ?? TotalCash);
            TotalCashSpend = (float)(hashtable[WalletProperty.TotalCashSpend] ?? TotalCashSpend);
            CashIncrease = (float)(hashtable[WalletProperty.CashIncrease] ?? CashIncrease);
        }
    }
}
