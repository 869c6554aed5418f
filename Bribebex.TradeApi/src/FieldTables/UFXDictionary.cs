namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that OptionPTradeApi names through UFXDictionary, spelled from the constant names.
    /// </summary>
    internal static class UFXDictionary
    {
        public const string amount = "amount";
        public const string asset_prop = "asset_prop";
        public const string business_date = "business_date";
        public const string business_flag = "business_flag";
        public const string business_name = "business_name";
        public const string business_time = "business_time";
        public const string client_guid = "client_guid";
        public const string client_id = "client_id";
        public const string client_info = "client_info";
        public const string client_ip = "client_ip";
        public const string client_mac = "client_mac";
        public const string date_type = "date_type";
        public const string enable_amount = "enable_amount";
        public const string encrypt_str = "encrypt_str";
        public const string entrust_amount = "entrust_amount";
        public const string entrust_direction = "entrust_direction";
        public const string entrust_no = "entrust_no";
        public const string entrust_price = "entrust_price";
        public const string entrust_status = "entrust_status";
        public const string entrust_way = "entrust_way";
        public const string exchange_type = "exchange_type";
        public const string first_opt_hold_type = "first_opt_hold_type";
        public const string first_option_code = "first_option_code";
        public const string fund_account = "fund_account";
        public const string identity_type = "identity_type";
        public const string identity_type_desc = "identity_type_desc";
        public const string money_type = "money_type";
        public const string occur_balance = "occur_balance";
        public const string op_branch_no = "op_branch_no";
        public const string op_station = "op_station";
        public const string opt_comb_bs = "opt_comb_bs";
        public const string opt_comb_code = "opt_comb_code";
        public const string opt_comb_id = "opt_comb_id";
        public const string opt_entrust_prop = "opt_entrust_prop";
        public const string opt_hold_type = "opt_hold_type";
        public const string page_flag = "page_flag";
        public const string password = "password";
        public const string position_str = "position_str";
        public const string post_balance = "post_balance";
        public const string real_stock_code = "real_stock_code";
        public const string second_opt_hold_type = "second_opt_hold_type";
        public const string second_option_code = "second_option_code";
        public const string serial_no = "serial_no";
        public const string stock_account = "stock_account";
        public const string user_token = "user_token";
        public const string validate_id = "validate_id";
    }
}
