namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.HKDealHeartBeat.cs names through UFXField, spelled from the constant names.
    /// </summary>
    internal static class UFXField
    {
        public const string AssetProp = "asset_prop";
        public const string AssetQuotaAmtDate = "asset_quota_amt_date";
        public const string Balance = "balance";
        public const string BondBuyValue = "bond_buy_value";
        public const string BranchNo = "branch_no";
        public const string BsFlag = "bs_flag";
        public const string BuyCost = "buy_cost";
        public const string CancelInfo = "cancel_info";
        public const string CbpconferID = "cbpconfer_id";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public const string ContractIdKind = "contract_id_kind";
        public const string ContractSeq = "contract_seq";
        public const string CreditBuyBalance = "credit_buy_balance";
        public const string CurrType = "curr_type";
        public const string EnableAmount = "enable_amount";
        public const string EntrustAmount = "entrust_amount";
        public const string EntrustNo = "entrust_no";
        public const string EntrustPrice = "entrust_price";
        public const string EntrustProp = "entrust_prop";
        public const string EntrustStatus = "entrust_status";
        public const string EntrustType = "entrust_type";
        public const string EntrustWay = "entrust_way";
        public const string FinancingAmt = "financing_amt";
        public const string FundAccount = "fund_account";
        public const string InitDate = "init_date";
        public const string LocalDate = "local_date";
        public const string LocateDir = "locate_dir";
        public const string MarginExposure = "margin_exposure";
        public const string MarginLimitBalance = "margin_limit_balance";
        public const string MatchBalance = "match_balance";
        public const string MatchDate = "match_date";
        public const string MatchId = "match_id";
        public const string MatchNo = "match_no";
        public const string MatchPrice = "match_price";
        public const string MatchSerialNo = "match_serial_no";
        public const string MatchTime = "match_time";
        public const string MktVal = "mkt_val";
        public const string OrderId = "order_id";
        public const string OrgOrderId = "org_order_id";
        public const string PassWord = "pass_word";
        public const string PositionStr = "position_str";
        public const string PropSeatNo = "prop_seat_no";
        public const string Qty = "qty";
        public const string QueryRequestNum = "query_request_num";
        public const string RealFlag = "real_flag";
        public const string ReductionType = "reduction_type";
        public const string RelationName = "relation_name";
        public const string RelationTel = "relation_tel";
        public const string ReportingNo = "reporting_no";
        public const string ReqDate = "req_date";
        public const string SecuAccount = "secu_account";
        public const string SecuCode = "secu_code";
        public const string SecuName = "secu_name";
        public const string SecuWorth = "secu_worth";
        public const string SellCost = "sell_cost";
        public const string SerialNo = "serial_no";
        public const string Station = "station";
        public const string TablSeatNo = "tabl_seat_no";
        public const string TimeDimension = "time_dimension";
        public const string Token = "token";
        public const string TotalAssetBalance = "total_asset_balance";
        public const string UsableAmt = "usable_amt";
        public const string VerifyFlag = "verify_flag";
    }
}
