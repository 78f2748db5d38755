namespace Assets._Network.Codes
{
    /// <summary>The keys of a wallet's table.</summary>
    public enum WalletProperty : byte
    {
        Cash,
        TotalCash,
        TotalCashSpend,
        CashIncrease
    }
}
