using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 额度分配-特计佣规则配置对象
    /// </summary>
    public class QuotaDistributionFareInfo
    {
        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 佣金类型
        /// </summary>
        public char FareType { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 费率
        /// </summary>
        public double FareRate { get; set; }

        /// <summary>
        /// 最低佣金
        /// </summary>
        public double MinimumFare { get; set; }
    }
}
