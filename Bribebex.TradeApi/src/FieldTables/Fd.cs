namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.ExtfinEntrustQry.cs names through Fd, spelled from the constant names.
    /// </summary>
    internal static class Fd
    {
        public const string AgencyNo = "agency_no";
        public const string AssetProp = "asset_prop";
        public const string BackBalance = "back_balance";
        public const string BondInvestorId = "bond_investor_id";
        public const string BondInvestorName = "bond_investor_name";
        public const string BondInvestorType = "bond_investor_type";
        public const string BranchNo = "branch_no";
        public const string CancelInfo = "cancel_info";
        public const string CancelSerialno = "cancel_serialno";
        public const string CbpBusinessID = "cbp_business_id";
        public const string CbpconTractID = "cbpcon_tract_id";
        public const string ClearBalance = "clear_balance";
        public const string ClientGuid = "client_guid";
        public const string ClientIP = "client_ip";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientMAC = "client_mac";
        public const string CompactTerm = "compact_term";
        public const string CurrDate = "curr_date";
        public const string CurrTime = "curr_time";
        public const string DateBack = "date_back";
        public const string DisposalFlag = "disposal_flag";
        public const string EnBusinessStatus = "en_business_status";
        public const string EnContractStatus = "en_contract_status";
        public const string EntrustAmount = "entrust_amount";
        public const string EntrustBalance = "entrust_balance";
        public const string EntrustNo = "entrust_no";
        public const string EntrustProp = "entrust_prop";
        public const string EntrustStatus = "entrust_status";
        public const string EntrustType = "entrust_type";
        public const string Entrust_bs = "entrust_bs";
        public const string ExchangeType = "exchange_type";
        public const string ExpireYearRate = "expire_year_rate";
        public const string FundAccount = "fund_account";
        public const string GraceDays = "grace_days";
        public const string ImpawnstockCount = "impawnstock_count";
        public const string InitDate = "init_date";
        public const string JoinReportID = "join_report_id";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OpStation = "op_station";
        public const string OppoAgency = "oppo_agency";
        public const string OppoBondInvestorId = "oppo_bond_investor_id";
        public const string OppoBondInvestorName = "oppo_bond_investor_name";
        public const string OppoBondInvestorType = "oppo_bond_investor_type";
        public const string OppoTraderId = "oppo_trader_id";
        public const string OrderID = "order_id";
        public const string OrigEntrustDate = "orig_entrust_date";
        public const string Password = "password";
        public const string PositionStr = "position_str";
        public const string PrevBalance = "prev_balance";
        public const string PropBranchNo = "prop_branch_no";
        public const string PropSeatNo = "prop_seat_no";
        public const string PropStockAccount = "prop_stock_account";
        public const string QueryRequestNum = "query_request_num";
        public const string Remark = "remark";
        public const string ReportAccount = "report_account";
        public const string ReportID = "report_id";
        public const string SeatNo = "seat_no";
        public const string StockAccount = "stock_account";
        public const string StockCode = "stock_code";
        public const string StockName = "stock_name";
        public const string TradeID = "trade_id";
        public const string TraderId = "trader_id";
        public const string TrdsubType = "trdsub_type";
        public const string UserToken = "user_token";
    }
}
