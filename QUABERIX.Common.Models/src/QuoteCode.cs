namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 行情代码：证券代码与市场代码。
    /// </summary>
    public class QuoteCode
    {
        /// <summary>上海 ETF 所在的市场代码</summary>
        public const string ETF = "SH";

        public QuoteCode()
        {
        }

        public QuoteCode(string prodCode, string marketCode)
        {
            ProdCode = prodCode;
            MarketCode = marketCode;
        }

        public string ProdCode { get; set; }
        public string MarketCode { get; set; }
        public string Mic { get; set; }
        public string Name { get; set; }
        public string SecurityType { get; set; }
        public string IndividualMenuId { get; set; }
        public double Last { get; set; }
        public double LastClose { get; set; }

        // 其他版本的调用方用到的名称
        public string Code { get { return ProdCode; } set { ProdCode = value; } }
        public string StockCode { get { return ProdCode; } set { ProdCode = value; } }
        public string ExchangeType { get { return MarketCode; } set { MarketCode = value; } }
    }
}
