namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that OptionApi.cs names through KnownNames, spelled from the member names.
    /// </summary>
    internal static class KnownNames
    {
        public const string BatchNo = "batch_no";
        public const string BusinessAmount = "business_amount";
        public const string BusinessBalance = "business_balance";
        public const string BusinessId = "business_id";
        public const string BusinessPrice = "business_price";
        public const string BusinessTime = "business_time";
        public const string CoveredFlag = "covered_flag";
        public const string EntrustAmount = "entrust_amount";
        public const string EntrustBs = "entrust_bs";
        public const string EntrustNo = "entrust_no";
        public const string EntrustPrice = "entrust_price";
        public const string EntrustProp = "entrust_prop";
        public const string EntrustStatus = "entrust_status";
        public const string EntrustType = "entrust_type";
        public const string EntrustoC = "entrust_oc";
        public const string ExchangeType = "exchange_type";
        public const string FundAccount = "fund_account";
        public const string InitDate = "init_date";
        public const string OptionCode = "option_code";
        public const string RealStatus = "real_status";
        public const string RealType = "real_type";
        public const string ReportNo = "report_no";
        public const string ReportTime = "report_time";
    }
}
