using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names, and the function number of the option value table query, that the trade API names through
    /// Ufx, spelled from the constant names.
    /// </summary>
    public static class Ufx
    {
        public const string AmountHand = "amount_hand";
        public const string AssetType = "asset_type";
        public const string Begin_Balance = "begin_balance";
        public const string BreakEvenPoint = "break_even_point";
        public const string CapAcctCode = "cap_acct_code";
        public const string Client_Id = "client_id";
        public const string Client_Name = "client_name";
        public const string CloseProfit = "close_profit";
        public const string Contract_Id = "contract_id";
        public const string ContractVal = "contract_val";
        public const string Current_Balance = "current_balance";
        public const string CurrentValue = "current_value";
        public const string Delta = "delta";
        public const string DeltaChange = "delta_change";
        public const string Description = "description";
        public const string Enable_Balance = "enable_balance";
        public const string EnableBailBalance = "enable_bail_balance";
        public const string Entrust_Reference = "entrust_reference";
        public const string Exchange_Type = "exchange_type";
        public const string ExchangeRegion = "exchange_region";
        public const string ExpectedValue = "expected_value";
        public const string Fetch_Balance = "fetch_balance";
        public const string FreezedFund = "freezed_fund";
        public const string Frozen_Balance = "frozen_balance";
        public const string FrozenBailBalance = "frozen_bail_balance";
        public const string Fund_Account = "fund_account";
        public const string Gamma = "gamma";
        public const string GammaChange = "gamma_change";
        public const string initMarginavl = "init_marginavl";
        public const string InsFamily = "ins_family";
        public const string KeyCapAcctId = "key_cap_acct_id";
        public const string LowAmount = "low_amount";
        public const string market_value = "market_value";
        public const string MaxQuota = "max_quota";
        public const string Money_Type = "money_type";
        public const string NetCashBal = "net_cash_bal";
        public const string NetKnockoutSeat = "net_knockout_seat";
        public const string Order_Id = "order_id";
        public const string Order_Side = "order_side";
        public const string Order_Type = "order_type";
        public const string Position_Str = "position_str";
        public const string Price_Step = "price_step";
        public const string Prod_Name = "prod_name";
        public const string Query_Request_Num = "query_request_num";
        public const string Real_BuyBalance = "real_buy_balance";
        public const string Real_SellBalance = "real_sell_balance";
        public const string Rhon = "rhon";
        public const string RhonChange = "rhon_change";
        public const string Rhoq = "rhoq";
        public const string RhoqChange = "rhoq_change";
        public const string Security_Code = "security_code";
        public const string Security_Name = "security_name";
        public const string SecurityNameLong = "security_name_long";
        public const string SettledFund = "settled_fund";
        public const int SwapOptiValueTableQry = 363020;
        public const string TheoreticalPrice = "theoretical_price";
        public const string Theta = "theta";
        public const string ThetaChange = "theta_change";
        public const string TradeUnit = "trade_unit";
        public const string Uncome_Balance = "uncome_balance";
        public const string Unfrozen_Balance = "unfrozen_balance";
        public const string User_Token = "user_token";
        public const string ValueDate = "value_date";
        public const string Vega = "vega";
        public const string VegaChange = "vega_change";
        public const string VolatilityH = "volatility_h";
        public const string VolatilityL = "volatility_l";
    }
}
