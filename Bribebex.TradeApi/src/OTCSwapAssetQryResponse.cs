namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外期权掉期账户资金查询响应
    /// </summary>
    public class OTCSwapAssetQryResponse : IResponse
    {

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            // Each value stays at its type default until assigned: null here, and 0 for the
            // doubles below.
            get;

            set;
        }

        /// <summary>
        /// 当前余额
        /// </summary>
        public double CurrentBalance
        {
            get;

            set;
        }

        /// <summary>
        /// 可用余额
        /// </summary>
        public double EnableBalance
        {
            // Held as double, so sums of balances can pick up binary rounding; compare amounts
            // with a tolerance.
            get;

            set;
        }

        /// <summary>
        /// 持仓浮动盈亏
        /// </summary>
        public double HoldIncomeFloat
        {
            get;

            set;
        }

        /// <summary>
        /// 交收差额
        /// </summary>
        public double SettlementBalance
        {
            get;

            set;
        }

        /// <summary>
        /// 收益金额
        /// </summary>
        public double IncomeBalance
        {
            get;

            set;
        }
    }
}
