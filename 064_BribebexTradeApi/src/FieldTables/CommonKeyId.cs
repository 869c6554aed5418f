namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.90.cs names through CommonKeyId, spelled from the constant names.
    /// </summary>
    internal static class CommonKeyId
    {
        public const string AccountCode = "account_code";
        public const string AssetNo = "asset_no";
        public const string AssetProp = "asset_prop";
        public const string BranchNo = "branch_no";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public const string CurrentIndex = "current_index";
        public const string DecentType = "decent_type";
        public const string EntrustNo = "entrust_no";
        public const string ExchangeType = "exchange_type";
        public const string ExecId = "exec_id";
        public const string FundAccount = "fund_account";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpStation = "op_station";
        public const string Password = "password";
        public const string PtEntrustSrc = "pt_entrust_src";
        public const string SmsType = "sms_type";
        public const string StockAccount = "stock_account";
        public const string TradereportType = "tradereport_type";
        public const string UfxEntrustType = "ufx_entrust_type";
        public const string UserToken = "user_token";
    }
}
