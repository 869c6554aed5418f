namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request that registers a major-shareholder purchase plan over a date range. PlanAmount and
    /// both dates are plain ints, and nothing here checks that BeginDate is not after EndDate.
    /// </summary>
    public class MajorShareholderAddRequest:Request
    {
         public MajorShareholderAddRequest(IUser user) : base(user)
        {
        }
        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get; set; }
        /// <summary>
        /// 计划增持额度
        /// </summary>
        public int PlanAmount { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

    }
}
