/*
 * A player's cash: current and total amounts, total spent, latest increase, and updates from a
 * received table.
 */
using ExitGames.Client.Photon;

namespace Assets._Inventory.New
{
    public interface IWallet
    {
        float Cash { get; set; }

        float TotalCash { get; set; }

        float TotalCashSpend { get; set; }

        float CashIncrease { get; set; }

        void UpdateProperties(Hashtable hashtable);
    }
}
