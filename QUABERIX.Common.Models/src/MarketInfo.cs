using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 市场信息：代码、名称、交易时段、价格精度。
    /// </summary>
    public class MarketInfo
    {
        public MarketInfo()
        {
            TradeSections = new List<TradeSection>();
        }

        public string MarketCode { get; set; }
        public string Mic { get; set; }
        public string Name { get; set; }
        public int PricePrecision { get; set; }
        /// <summary>市场初始化日期（yyyyMMdd）</summary>
        public int InitDate { get; set; }
        public QuoteLevel QuoteLevel { get; set; }
        public List<TradeSection> TradeSections { get; set; }
    }
}
