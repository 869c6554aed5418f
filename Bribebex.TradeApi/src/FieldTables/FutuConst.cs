namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the futures API names through FutuConst, spelled from the constant names.
    /// </summary>
    public static class FutuConst
    {
        public const string Exchange_Req_AccountCode = "account_code";
        public const string Exchange_Req_AssetNO = "asset_no";
        public const string Exchange_Res_AccountCode = "account_code";
        public const string Exchange_Res_AssetNO = "asset_no";
        public const string Futu_Request_Asset_Prop = "asset_prop";
        public const string Futu_Request_Branch_No = "branch_no";
        public const string Futu_Request_Contract_Code = "contract_code";
        public const string Futu_Request_Customer_Id = "customer_id";
        public const string Futu_Request_Entrust_Way = "entrust_way";
        public const string Futu_Request_Exchange_Type = "exchange_type";
        public const string Futu_Request_Fund_Account = "fund_account";
        public const string Futu_Request_FundPassword = "fund_password";
        public const string Futu_Request_Position_Str = "position_str";
        public const string Futu_Request_Query_Request_Num = "query_request_num";
        public const string Futu_Request_Server_Station = "server_station";
        public const string Futu_Request_UserToken = "user_token";
        public const string Futu_Returned_Begin_Cost_Balance = "begin_cost_balance";
        public const string Futu_Returned_Contract_Code = "contract_code";
        public const string Futu_Returned_Current_Amt = "current_amt";
        public const string Futu_Returned_Current_Cost_Balance = "current_cost_balance";
        public const string Futu_Returned_Enable_Amount = "enable_amount";
        public const string Futu_Returned_Entrust_Bs = "entrust_bs";
        public const string Futu_Returned_Exchange_Type = "exchange_type";
        public const string Futu_Returned_Hedge_Flag = "hedge_flag";
        public const string Futu_Returned_Hold_Profit = "hold_profit";
        public const string Futu_Returned_Long_Margin_Ratio = "long_margin_ratio";
        public const string Futu_Returned_Margin = "margin";
        public const string Futu_Returned_Margin_Fare = "margin_fare";
        public const string Futu_Returned_Margin_Ratio = "margin_ratio";
        public const string Futu_Returned_Old_Enable_Amount = "old_enable_amount";
        public const string Futu_Returned_Old_Hold_Amount = "old_hold_amount";
        public const string Futu_Returned_Open_Price = "open_price";
        public const string Futu_Returned_Position_Price = "position_price";
        public const string Futu_Returned_Pre_Buy_Balance = "pre_buy_balance";
        public const string Futu_Returned_Pre_Sell_Balance = "pre_sell_balance";
        public const string Futu_Returned_Real_Buy_Amount = "real_buy_amount";
        public const string Futu_Returned_Real_Open_Balance = "real_open_balance";
        public const string Futu_Returned_Real_Sell_Amount = "real_sell_amount";
        public const string Futu_Returned_Real_Sell_Balance = "real_sell_balance";
        public const string Futu_Returned_Short_Margin_Ratio = "short_margin_ratio";
        public const string Futu_Returned_Today_Buy_Fee = "today_buy_fee";
        public const string Futu_Returned_Today_Enable_Amount = "today_enable_amount";
        public const string Futu_Returned_Today_Hold_Amount = "today_hold_amount";
        public const string Futu_Returned_Today_Sell_Fee = "today_sell_fee";
        public const string Futu_Returned_Uncome_Buy_Amt = "uncome_buy_amt";
        public const string Futu_Returned_Uncome_Sell_Amt = "uncome_sell_amt";
    }
}
