using FieldNameTable;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.SHSZReduction.cs names through FieldKey, spelled from the constant names; the numbered ones are tokens of the hidden field-name table, which nothing here decodes.
    /// </summary>
    internal static class FieldKey
    {
        public const string AccountCode = "account_code";
        public const string AssetNo = "asset_no";
        public const string AssetProp = "asset_prop";
        public const string BeginEnableQuota = "begin_enable_quota";
        public const string BlockEnableQuota = "block_enable_quota";
        public static readonly string BlockEnableQuota1 = FieldNames.Get(1);
        public const string BlockRealQuota = "block_real_quota";
        public const string BlockUsedQuota = "block_used_quota";
        public const string BlockrecectrlAmount = "blockrecectrl_amount";
        public const string BlockreducectrlAmount = "blockreducectrl_amount";
        public const string BranchNo = "branch_no";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public static readonly string CognizancestockAmount1 = FieldNames.Get(1);
        public static readonly string CognizancestockAmount2 = FieldNames.Get(2);
        public const string CompanyNo = "company_no";
        public const string ExchangeType = "exchange_type";
        public const string FrozenAmount = "frozen_amount";
        public const string FundAccount = "fund_account";
        public const string InitDate = "init_date";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpStation = "op_station";
        public const string Password = "password";
        public const string PositionStr = "position_str";
        public const string PreUsedQuota = "pre_used_quota";
        public const string PreblockUsedQuota = "preblock_used_quota";
        public const string PrereduceUsedQuota = "prereduce_used_quota";
        public const string RealQuota = "real_quota";
        public const string ReduceUsedQuota = "reduce_used_quota";
        public const string ReducectrlAmount = "reducectrl_amount";
        public const string Remark = "remark";
        public const string RequestNum = "request_num";
        public const string SeatNo = "seat_no";
        public const string StockAccount = "stock_account";
        public static readonly string StockAmount1 = FieldNames.Get(1);
        public const string StockAmount1Ex = "stock_amount1_ex";
        public static readonly string StockAmount2 = FieldNames.Get(2);
        public const string StockAmount2Ex = "stock_amount2_ex";
        public static readonly string StockAmount3 = FieldNames.Get(3);
        public const string StockAmount3Ex = "stock_amount3_ex";
        public const string StockAmount3T = "stock_amount3_t";
        public static readonly string StockAmount4 = FieldNames.Get(4);
        public const string StockAmount4Ex = "stock_amount4_ex";
        public static readonly string StockAmount5 = FieldNames.Get(5);
        public static readonly string StockAmount6 = FieldNames.Get(6);
        public const string StockCirculateAmount = "stock_circulate_amount";
        public const string StockCode = "stock_code";
        public const string StockTotalAmount = "stock_total_amount";
        public const string SurplusstockAmount = "surplusstock_amount";
        public const string UsedQuota = "used_quota";
        public const string UserToken = "user_token";
    }
}
