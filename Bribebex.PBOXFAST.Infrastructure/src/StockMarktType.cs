namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 买卖方向
    /// </summary>
    public enum StockMarktType
    {
        /// <summary>
        /// 买入
        /// </summary>
        Buy,
        /// <summary>
        /// 卖出
        /// </summary>
        Sell,
        /// <summary>
        /// 交叉
        /// </summary>
        UpDown,
        BuyFive = Buy,
        SaleFive = Sell,
        买盘 = Buy,
        卖盘 = Sell,
        Home
	}
}
