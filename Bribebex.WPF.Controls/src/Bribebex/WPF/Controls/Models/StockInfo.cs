namespace Bribebex.WPF.Controls.Models
{
    /// <summary>
    /// Plain data row filled by GetStockInfos.
    /// </summary>
    public class StockInfo
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode { get; set; }

        /// <summary>
        /// 市场名称
        /// </summary>
        public string MarketName { get; set; }

    }
}
