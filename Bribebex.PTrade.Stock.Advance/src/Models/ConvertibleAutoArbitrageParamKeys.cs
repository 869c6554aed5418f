namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 可转债溢价自动套利参数模板的配置键
    /// </summary>
    public static class ConvertibleAutoArbitrageParamKeys
    {
        public const string PremiumRate = "PremiumRate";
        public const string BeginTime = "BeginTime";
        public const string EndTime = "EndTime";
        public const string EntrustAmount = "EntrustAmount";
        public const string CodeReject = "CodeReject";
        public const string TradeDayCount = "TradeDayCount";
        public const string UpDownPercent = "UpDownPercent";
        public const string AutoSell = "AutoSell";
        public const string SellIncreasedValue = "SellIncreasedValue";
    }
}
