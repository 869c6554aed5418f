namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 期权品种配置：代码前缀及其行情、交易市场
    /// </summary>
    public class OptionClassInfo
    {
        public string Name { get; set; }
        public string QUABERIXMarketCode { get; set; }
        public string CTPMarketCode { get; set; }
        public string MarketType { get; set; }
        public string MainName { get; set; }
        public string MarketCode { get; set; }
        public string UnderlyingMarketCode { get; set; }
        public string UnderlyingMarketType { get; set; }
        public string MainMarketCode { get; set; }
        public string MainMarketType { get; set; }
    }
}
