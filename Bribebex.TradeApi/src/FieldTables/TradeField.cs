namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.MarginPayload.cs names through TradeField, spelled from the constant names.
    /// </summary>
    internal static class TradeField
    {
        public const string Account_Code = "account_code";
        public const string Asset_No = "asset_no";
        public const string Asset_Prop = "asset_prop";
        public const string Batch_No = "batch_no";
        public const string Branch_No = "branch_no";
        public const string Branch_No_Crdt = "branch_no_crdt";
        public const string Cash_Group_Prop = "cash_group_prop";
        public const string Client_Guid = "client_guid";
        public const string Client_IP = "client_ip";
        public const string Client_Id = "client_id";
        public const string Client_Id_Crdt = "client_id_crdt";
        public const string Client_Info = "client_info";
        public const string Client_Mac = "client_mac";
        public const string Compact_Id = "compact_id";
        public const string Cost_Price = "cost_price";
        public const string Create_Time = "create_time";
        public const string Entrust_Amount = "entrust_amount";
        public const string Entrust_Bs = "entrust_bs";
        public const string Entrust_No = "entrust_no";
        public const string Entrust_Price = "entrust_price";
        public const string Entrust_Prop = "entrust_prop";
        public const string Entrust_Type = "entrust_type";
        public const string Entrust_Way = "entrust_way";
        public const string Exchange_Type = "exchange_type";
        public const string Fund_Account = "fund_account";
        public const string Fund_Account_Crdt = "fund_account_crdt";
        public const string Op_Branch_No = "op_branch_no";
        public const string Op_Station = "op_station";
        public const string Password = "password";
        public const string Pt_Entrust_Src = "pt_entrust_src";
        public const string Quote_No = "quote_no";
        public const string Registe_Sure_Flag = "registe_sure_flag";
        public const string Risk_Sign_No = "risk_sign_no";
        public const string Seat_No = "seat_no";
        public const string Seat_No_Crdt = "seat_no_crdt";
        public const string Serial_No = "serial_no";
        public const string Stock_Account = "stock_account";
        public const string Stock_Account_Crdt = "stock_account_crdt";
        public const string Stock_Code = "stock_code";
        public const string User_Token = "user_token";
    }
}
