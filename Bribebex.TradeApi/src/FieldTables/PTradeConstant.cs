using FieldNameTable;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.MarginCompactRule.cs names through PTradeConstant, spelled from the constant names; the numbered ones are tokens of the hidden field-name table, which nothing here decodes.
    /// </summary>
    internal static class PTradeConstant
    {
        public const string AssetProp = "asset_prop";
        public const string BranchNo = "branch_no";
        public const string BusinessAmount = "business_amount";
        public const string BusinessBalance = "business_balance";
        public const string ChkValue = "chk_value";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public const string ClientName = "client_name";
        public const string CompactId = "compact_id";
        public const string CompactPostponeStatus = "compact_postpone_status";
        public const string CompactType = "compact_type";
        public const string EntrustBalance = "entrust_balance";
        public const string EntrustDate = "entrust_date";
        public const string EntrustNo = "entrust_no";
        public const string EntrustTime = "entrust_time";
        public const string ExchangeType = "exchange_type";
        public const string FunctionName = "function_name";
        public const string FunctionNo = "function_no";
        public const string FundAccount = "fund_account";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpStation = "op_station";
        public const string OpenDate = "open_date";
        public const string Password = "password";
        public const string PositionFlag = "position_flag";
        public const string PositionStr = "position_str";
        public const string RealCompactBalance = "real_compact_balance";
        public const string RealCompactInterest = "real_compact_interest";
        public const string RepaidAmount = "repaid_amount";
        public const string RepaidBalance = "repaid_balance";
        public const string RepaidInterest = "repaid_interest";
        public const string RequestNum = "request_num";
        public static readonly string Response_1234 = FieldNames.Get(1234);
        public static readonly string Response_1237 = FieldNames.Get(1237);
        public static readonly string Response_1315 = FieldNames.Get(1315);
        public static readonly string Response_1319 = FieldNames.Get(1319);
        public static readonly string Response_1320 = FieldNames.Get(1320);
        public static readonly string Response_1335 = FieldNames.Get(1335);
        public static readonly string Response_1336 = FieldNames.Get(1336);
        public static readonly string Response_1709 = FieldNames.Get(1709);
        public static readonly string Response_1887 = FieldNames.Get(1887);
        public static readonly string Response_2525 = FieldNames.Get(2525);
        public static readonly string Response_524 = FieldNames.Get(524);
        public static readonly string Response_528 = FieldNames.Get(528);
        public static readonly string Response_595 = FieldNames.Get(595);
        public static readonly string Response_683 = FieldNames.Get(683);
        public static readonly string Response_684 = FieldNames.Get(684);
        public static readonly string Response_730 = FieldNames.Get(730);
        public static readonly string Response_808 = FieldNames.Get(808);
        public static readonly string Response_9132 = FieldNames.Get(9132);
        public static readonly string Response_9146 = FieldNames.Get(9146);
        public const string RetEndDate = "ret_end_date";
        public const string Status = "status";
        public const string StockAccount = "stock_account";
        public const string StockCode = "stock_code";
        public const string StockName = "stock_name";
        public const string TodayRepaidBalance = "today_repaid_balance";
        public const string UserToken = "user_token";
    }
}
