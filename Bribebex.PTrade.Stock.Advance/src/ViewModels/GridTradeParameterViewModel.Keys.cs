namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 网格交易参数在用户配置中的节与键：保存与读取用同一组名称
    /// </summary>
    public partial class GridTradeParameterViewModel
    {
        public const string SystemGridKey = "SystemGrid";
        public const string JsonKey = "IsMultiplex";
        public const string APGridValueKey = "APGridValue";
        public const string AutoWithdrawKey = "AutoWithdraw";
        public const string BeginDateKey = "BeginDate";
        public const string BeginTimeKey = "BeginTime";
        public const string BuyHandicapKey = "BuyHandicap";
        public const string BuyHandicapOffsetKey = "BuyHandicapOffset";
        public const string BuyTurnKey = "BuyTurn";
        public const string ContinousTradeKey = "ContinousTrade";
        public const string CreditTradeDirectionKey = "CreditTradeDirection";
        public const string DownLimitPriceKey = "DownLimitPrice";
        public const string DownLimitTypeKey = "DownLimitType";
        public const string EndDateKey = "EndDate";
        public const string EndTimeKey = "EndTime";
        public const string GridAddLimitKey = "GridAddLimit";
        public const string GridValueKey = "GridValue";
        public const string GridValueTypeKey = "GridValueType";
        public const string InitPriceKey = "InitPrice";
        public const string InitPriceTypeKey = "InitPriceType";
        public const string MaxHoldAmountKey = "MaxHoldAmount";
        public const string MaxHoldBalanceKey = "MaxHoldBalance";
        public const string MinHoldAmountKey = "MinHoldAmount";
        public const string MinHoldBalanceKey = "MinHoldBalance";
        public const string OnlyAutoWithdrawBuyKey = "OnlyAutoWithdrawBuy";
        public const string OrderGridCountKey = "OrderGridCount";
        public const string OrderModeKey = "OrderMode";
        public const string PriceCageKey = "PriceCage";
        public const string SellHandicapKey = "SellHandicap";
        public const string SellHandicapOffsetKey = "SellHandicapOffset";
        public const string SellTurnKey = "SellTurn";
        public const string SleepWhenDRKey = "SleepWhenDR";
        public const string SlippageLimitKey = "SlippageLimit";
        public const string StartModeKey = "StartMode";
        public const string UpLimitPriceKey = "UpLimitPrice";
        public const string UpLimitTypeKey = "UpLimitType";
        public const string orderAmountFactorKey = "OrderAmountFactor";
        public const string orderAmountModeKey = "OrderAmountMode";
        public const string orderAmountStrategyKey = "OrderAmountStrategy";
        public const string orderAmountValueKey = "OrderAmountValue";
    }
}
