namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the intention API names through cb_DataProvider.cb_FieldList, spelled
    /// from the constant names.
    /// </summary>
    public static class cb_DataProvider
    {
        public static class cb_FieldList
        {
            public const string ActualTerm = "actual_term";
            public const string AhedFinsDate = "ahed_fins_date";
            public const string AssetProp = "asset_prop";
            public const string BranchNo = "branch_no";
            public const string BusinessDate = "business_date";
            public const string BusinessOperateClass = "business_operate_class";
            public const string ClientGuid = "client_guid";
            public const string ClientId = "client_id";
            public const string ClientInfo = "client_info";
            public const string ClientIP = "client_ip";
            public const string ClientMAC = "client_mac";
            public const string CompactId = "compact_id";
            public const string DsgnTradeDate = "dsgn_trade_date";
            public const string EntrustTerm = "entrust_term";
            public const string ExchangeType = "exchange_type";
            public const string ExtRequestNo = "ext_request_no";
            public const string ExtSystemMemo = "ext_system_memo";
            public const string FactExpireDate = "fact_expire_date";
            public const string FundAccount = "fund_account";
            public const string InquireResultId = "inquire_result_id";
            public const string InqyRsltAmount = "inqy_rslt_amount";
            public const string InqyRsltRate = "inqy_rslt_rate";
            public const string InqyRsltTerm = "inqy_rslt_term";
            public const string OpEntrustWay = "op_entrust_way";
            public const string OpStation = "op_station";
            public const string OrderId = "order_id";
            public const string Password = "password";
            public const string PositionStr = "position_str";
            public const string QueryRequestNum = "query_request_num";
            public const string QuoteConfirmResult = "quote_confirm_result";
            public const string RivalContact = "rival_contact";
            public const string RivalOrgName = "rival_org_name";
            public const string RivalPhone = "rival_phone";
            public const string StartDate = "start_date";
            public const string StockCode = "stock_code";
            public const string StockName = "stock_name";
            public const string UserToken = "user_token";
        }
    }
}
