namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易策略历史浮动盈亏查询
    /// </summary>
    public class DayTradeStrategyHisFloatIncomeQryRequest : Request
    {
        /// <summary>
        /// The dates are ints, and no range check is done here. StrategyNo is an int that defaults
        /// to 0, while SchemeNo is a string, so the two identifiers use different types.
        /// </summary>
        public DayTradeStrategyHisFloatIncomeQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }

        /// <summary>
        /// 截至日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get; set; }
    }
}
