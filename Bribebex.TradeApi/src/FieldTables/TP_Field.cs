namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.RefApplyWithdraw.cs names through TP_Field, spelled from the constant names.
    /// </summary>
    internal static class TP_Field
    {
        public const string BranchNo = "branch_no";
        public const string CashcompactId = "cashcompact_id";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public const string EntrustNo = "entrust_no";
        public const string ExchangeType = "exchange_type";
        public const string FundAccount = "fund_account";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpStation = "op_station";
        public const string Password = "password";
        public const string RefpreapplyId = "refpreapply_id";
        public const string StockAccount = "stock_account";
        public const string UserToken = "user_token";
    }
}
