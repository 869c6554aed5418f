namespace SELLAFEN
{
    /// <summary>
    /// Kinds of stock request that a StockErrorResponse.RequestType names; the names that the
    /// modules use for the same kind carry the same value.
    /// </summary>
    public static class StockRequestType
    {
        public const string StockEntrust = "StockEntrust";
        public const string EntrustRequest = StockEntrust;
        public const string Order = StockEntrust;

        public const string StockWithdrawEntrust = "StockWithdrawEntrust";
        public const string WithdrawEntrustRequest = StockWithdrawEntrust;
        public const string OrderWithDrawal = StockWithdrawEntrust;

        public const string StockBatchWithdrawEntrust = "StockBatchWithdrawEntrust";
    }
}
