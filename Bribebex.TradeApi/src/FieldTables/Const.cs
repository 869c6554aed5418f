namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the OTC API names through Const, spelled from the constant names.
    /// </summary>
    public static class Const
    {
        public const string AccountCode = "account_code";
        public const string AcctDirectFlag = "acct_direct_flag";
        public const string AcctExchType = "acct_exch_type";
        public const string Actions = "actions";
        public const string AssetNo = "asset_no";
        public const string AssetProp = "asset_prop";
        public const string BeginDate = "begin_date";
        public const string BkAcctSealNo = "bk_acct_seal_no";
        public const string BranchNo = "branch_no";
        public const string ClientGuid = "client_guid";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientIP = "client_ip";
        public const string ClientMAC = "client_mac";
        public const string CompactId = "compact_id";
        public const string CostPrice = "cost_price";
        public const string CsfcBeginDate = "csfc_begin_date";
        public const string CsfcEndDate = "csfc_end_date";
        public const string EndDate = "end_date";
        public const string EntrustAmount = "entrust_amount";
        public const string EntrustBs = "entrust_bs";
        public const string EntrustNo = "entrust_no";
        public const string EntrustProp = "entrust_prop";
        public const string EntrustTotalAmt = "entrust_total_amt";
        public const string EntrustTotalValue = "entrust_total_value";
        public const string ExchangeType = "exchange_type";
        public const string FundAccount = "fund_account";
        public const string FundAccountCrdt = "fund_account_crdt";
        public const string MoneyType = "money_type";
        public const string Msg = "msg";
        public const string OccurBalance = "occur_balance";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpRemark = "op_remark";
        public const string OpStation = "op_station";
        public const string OptCode = "opt_code";
        public const string OrderNo = "order_no";
        public const string OrderType = "order_type";
        public const string OrderWay = "order_way";
        public const string OtcOrgcode = "otc_orgcode";
        public const string OtcTxacc = "otc_txacc";
        public const string OtcTxaccSerialNo = "otc_txacc_serial_no";
        public const string PageRequest = "page_request";
        public const string PageResponse = "page_response";
        public const string Password = "password";
        public const string PERSIST_HUDDLE_OTC_BEAN = "persist_huddle_otc_bean";
        public const string PERSIST_HUDDLE_OTC_HIS_ENTRUSTS_BEAN = "persist_huddle_otc_his_entrusts_bean";
        public const string PgnsInfo = "pgns_info";
        public const string PlaceType = "place_type";
        public const string PositionStr = "position_str";
        public const string ProdCode = "prod_code";
        public const string QueryRows = "query_rows";
        public const string Status = "status";
        public const string StockAccount = "stock_account";
        public const string StockAccountCrdt = "stock_account_crdt";
        public const string StockCode = "stock_code";
        public const string TAAcc = "ta_acc";
        public const string TransCode = "trans_code";
        public const string TransPrice = "trans_price";
        public const string UserToken = "user_token";
        public const string WithdrawFlag = "withdraw_flag";
    }
}
