namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.StrategySchemeDeal.cs names through DRETFieldDefine, spelled from the constant names.
    /// </summary>
    internal static class DRETFieldDefine
    {
        public const string f_asset_prop = "asset_prop";
        public const string f_branch_no = "branch_no";
        public const string f_business_id = "business_id";
        public const string f_client_guid = "client_guid";
        public const string f_client_id = "client_id";
        public const string f_client_info = "client_info";
        public const string f_client_ip = "client_ip";
        public const string f_exchange_type = "exchange_type";
        public const string f_fund_account = "fund_account";
        public const string f_init_date = "init_date";
        public const string f_mac_addr = "mac_addr";
        public const string f_message_clob = "message_clob";
        public const string f_op_entrust_way = "op_entrust_way";
        public const string f_op_station = "op_station";
        public const string f_password = "password";
        public const string f_position_str = "position_str";
        public const string f_pt_entrust_src = "pt_entrust_src";
        public const string f_pt_scheme_detail_no = "pt_scheme_detail_no";
        public const string f_pt_scheme_name = "pt_scheme_name";
        public const string f_pt_scheme_no = "pt_scheme_no";
        public const string f_pt_strategy_name = "pt_strategy_name";
        public const string f_pt_strategy_no = "pt_strategy_no";
        public const string f_pt_strategy_param = "pt_strategy_param";
        public const string f_query_request_num = "query_request_num";
        public const string f_report_amount = "report_amount";
        public const string f_scheme_code = "scheme_code";
        public const string f_scheme_detail_status = "scheme_detail_status";
        public const string f_stamp = "stamp";
        public const string f_stock_code = "stock_code";
        public const string f_total_quota = "total_quota";
        public const string f_user_token = "user_token";
        public const string f_valid_date = "valid_date";
    }
}
