namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.firstparty_bribebex_core.cs names through ParaName, spelled from the constant names.
    /// </summary>
    internal static class ParaName
    {
        public const string AlgoSelectId = "algo_select_id";
        public const string ParamName = "param_name";
        public const string SelectLabel = "select_label";
        public const string SelectValue = "select_value";
        public const string account_code = "account_code";
        public const string algoid = "algoid";
        public const string branch_no = "branch_no";
        public const string business_amount = "business_amount";
        public const string business_balance = "business_balance";
        public const string business_class = "business_class";
        public const string business_id = "business_id";
        public const string business_price = "business_price";
        public const string business_time = "business_time";
        public const string cancel_info = "cancel_info";
        public const string entrust_amount = "entrust_amount";
        public const string entrust_balance = "entrust_balance";
        public const string entrust_bs = "entrust_bs";
        public const string entrust_direction = "entrust_direction";
        public const string entrust_price = "entrust_price";
        public const string entrust_prop = "entrust_prop";
        public const string entrust_status = "entrust_status";
        public const string entrust_type = "entrust_type";
        public const string exchange_type = "exchange_type";
        public const string fund_account = "fund_account";
        public const string iEditor = "i_editor";
        public const string init_date = "init_date";
        public const string isselect = "isselect";
        public const string market_no = "market_no";
        public const string n_scheme_no = "n_scheme_no";
        public const string order_id = "order_id";
        public const string orig_order_id = "orig_order_id";
        public const string price_type = "price_type";
        public const string real_status = "real_status";
        public const string real_type = "real_type";
        public const string report_batch_no = "report_batch_no";
        public const string report_code = "report_code";
        public const string s_null = null;
        public const string scheme_details_no = "scheme_details_no";
        public const string scheme_no = "scheme_no";
        public const string stock_code = "stock_code";
        public const string stock_name = "stock_name";
        public const string stock_type = "stock_type";
        public const string strategy_no = "strategy_no";
        public const string target_type = "target_type";
    }
}
