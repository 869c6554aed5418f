namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// Plain code and market pair with no equality override, so it cannot serve as a dictionary
    /// key.
    /// </summary>
    public class ETFTrendCodeInfo
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType { get; set; }
    }
}
