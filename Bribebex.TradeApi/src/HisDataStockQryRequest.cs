
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Historical stock data request. RequestDate is an int and covers one day only, so a range
    /// needs one request per day.
    /// </summary>
    public class HisDataStockQryRequest : Request
    {
        /// <summary>
        /// 头寸段请求串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 请求查询的日期  仅查询一天数据
        /// </summary>
        public int RequestDate { get; set; }

        /// <summary>
        /// Paging uses PositionStr together with RequestNum, as in the other requests here.
        /// </summary>
        public HisDataStockQryRequest(IUser user) : base(user)
		{
		}


    }
}
