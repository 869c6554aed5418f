/*
 * Holds the order a monitor item places when triggered: its side and category, how the price is
 * chosen (a fixed value or a quote handicap plus an offset), and the amount. ToString builds the
 * action text shown for the item. The same object is serialized with the item, and its fields are
 * copied into the trigger record.
 */
using System.Text;
using Bribebex.Core;
using EntrustAmountType = Bribebex.PBOXFAST.Infrastructure.EntrustAmountType;
using EntrustPriceType = Bribebex.PBOXFAST.Infrastructure.EntrustPriceType;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 触发动作
    /// </summary>
    public class MarketMonitorStrategyTriggerAction
    {

        /// <summary>
        /// 监控类型
        /// </summary>
        public MarketMonitorStrategyMonitorType MonitorType { get; set; }
        /// <summary>
        /// 委托价格类型
        /// </summary>
        public EntrustPriceType EntrustPriceType { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }
        /// <summary>
        /// 委托价格偏移
        /// </summary>
        public int EntrustPriceOffset { get; set; }
        /// <summary>
        /// 委托数量类型
        /// </summary>
        public EntrustAmountType EntrustAmountType { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 重写ToString[界面操作列-操作动作文本]
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.EntrustPriceType.GetDescription());
            // For a fixed price, the stored price is shown in brackets; otherwise the offset is
            // shown, but only when it is non-zero.
            if (this.EntrustPriceType == EntrustPriceType.FixedPrice)
                sb.Append($"({this.EntrustPrice})");
            else
            {
                if (this.EntrustPriceOffset != 0)
                    sb.Append($"偏移{this.EntrustPriceOffset}");
            }
            // With no MonitorType, the side text is left out.
            if (this.MonitorType != null)
                sb.Append(this.MonitorType.Description);
            sb.Append(this.EntrustAmountType.GetDescription());
            // For example, a fixed price of 10.5 with a fixed amount of 500 ends with "(10.5)",
            // then the side text, then the amount-type description, then "(500股)".
            if (this.EntrustAmountType == EntrustAmountType.FixedAmount)
                sb.Append($"({this.EntrustAmount}股)");
            return sb.ToString();
        }
    }
}
