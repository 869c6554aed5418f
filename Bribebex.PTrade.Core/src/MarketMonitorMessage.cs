using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Monitor-triggered order request. The final price comes from EntrustPriceType; when that
    /// gives 0, EntrustPrice is used, and otherwise EntrustPriceOffset is applied. For example, an
    /// offset of -2 shifts the price two units lower.
    /// </summary>
    public class MarketMonitorMessage : MessageBase
    {
        /// <summary>
        /// 证券代码（6位）
        /// </summary>
        public QuoteCode QuoteCode { get; set; }
        /// <summary>
        /// 持有成本价
        /// </summary>
        public double TriggerPrice { get; set; }
        /// <summary>
        /// 委托价格类型：
        /// 电脑估计价=PenniesCalculation，
        /// 最新价=NewPrice，
        /// 买一价=BuyOnePrice，
        /// 卖一价=SellOnePrice
        /// </summary>
        public EntrustPriceType EntrustPriceType { get; set; }
        /// <summary>
        /// 委托价格，优先取EntrustPriceType值是否满足：
        /// 电脑估计价=PenniesCalculation,最新价=Nprice,买一价=Buy1,卖一价=Sale1，
        /// 计算结果为0，则使用EntrustPrice，否则使用EntrustPriceOffset偏移值计算最终委托价
        /// </summary>
        public double EntrustPrice { get; set; }
        /// <summary>
        /// 委托价格偏移值（正负价格偏移量），以整数表示（比如-1、-2 或者5、10）。
        /// </summary>
        public int EntrustPriceOffset { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }
    }
}
