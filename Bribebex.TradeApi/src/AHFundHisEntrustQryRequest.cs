namespace Bribebex.TradeApi
{
    /// <summary>
    /// AH基金历史委托查询请求
    /// </summary>
    public class AHFundHisEntrustQryRequest : Request
    {
        /// <summary>
        /// 默认构造函数，需要指定交易用户
        /// </summary>
        /// <param name="user">交易/行情用户</param>
        public AHFundHisEntrustQryRequest(IUser user) : base(user)
        {

        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum { get; set; }
        public string Direction { get; set; }
        public char EntrustBS { get; set; }
        public string ExchangeType { get; set; }
        public char QueryDirection { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
    }
}
