namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 多策略交易允许运行的行情市场代码
    /// </summary>
    public static class MarketCode
    {
        public const string CodeHK = "HK";
        public const string CodeSH = "XSHG";
        public const string CodeSZ = "XSHE";
        public const string CodeU = "U";
        public const string CodeZ = "Z";
    }

    /// <summary>
    /// AP线信号策略的分段策略类型
    /// </summary>
    public enum SegmentStrategyType
    {
        APSell_RiseFall,
        APSell_Gain,
        APSell,
        APBuy_RiseFall,
        APBuy,
        APLowerBuy,
        APHalt
    }
}
