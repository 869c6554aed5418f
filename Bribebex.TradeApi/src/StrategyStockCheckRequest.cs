/*
 * Holds the settable fields of a strategy stock check request, passing the given user to the
 * Request base through its only constructor.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略股票查看请求
    /// </summary>
    public class StrategyStockCheckRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategyStockCheckRequest(IUser user) : base(user)
        {
        }

        public string AultpFlag { get; set; }
        public string BsFlag { get; set; }
        /// <summary>
        /// The amount is a whole-number int while the price is a double, so only the price can
        /// carry decimals.
        /// </summary>
        public int EntrustAmount { get; set; }
        public double EntrustPrice { get; set; }
        public string ExchangeType { get; set; }
        public string MarketNo { get; set; }
        public long SchemeCode { get; set; }
        public string StockCode { get; set; }
    }
}
