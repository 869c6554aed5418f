
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 成份股成本金额信息
    /// </summary>
    public class ETFComponentCostBalanceInfo
    {
        /// <summary>
        /// 计算成本金额
        /// </summary>
        public double CalculateCostBalance { get; set; }

        /// <summary>
        /// 买入成本金额
        /// </summary>
        public double BuyCostBalance { get; set; }

        /// <summary>
        /// 卖出成本金额
        /// </summary>
        public double SellCostBalance { get; set; }

        /// <summary>
        /// 买替代金额
        /// </summary>
        public double BuyReplaceBalance { get; set; }

        /// <summary>
        /// 卖替代金额
        /// </summary>
        public double SellReplaceBalance { get; set; }

        /// <summary>
        /// 买入浮动金额
        /// </summary>
        public double BuyImpactBalance { get; set; }

        /// <summary>
        /// 卖出浮动金额
        /// </summary>
        public double SellImpactBalance { get; set; }
    }


}
