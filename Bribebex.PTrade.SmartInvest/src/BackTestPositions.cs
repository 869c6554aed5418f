namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 回测持仓信息
    /// </summary>
    public class BackTestPositions
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// 可卖出数量
        /// </summary>
        public long enable_amount { get; set; }
        /// <summary>
        /// 当前持仓
        /// </summary>
        public long hold_amount { get; set; }
        /// <summary>
        /// 持仓成本， -1 为表示为初始化数据， 例如：1.59
        /// </summary>
        public decimal cost_basis { get; set; }
        /// <summary>
        /// 最新价格， -1 为表示为初始化数据， 例如：1.59
        /// </summary>
        public decimal last_price { get; set; }
    }
}
