/*
 * Holds the order settings used when a monitored condition triggers: price mode with a fixed price
 * or a tick offset, the trigger type, the amount mode with lots or balance, and fields for Hong
 * Kong orders. ToString joins the descriptions of these settings into one text with no separators.
 * For example, a fixed price of 10.5 and a fixed amount of 2 give the price-mode description,
 * ":10.5", the trigger description, the amount-mode description and ":2手" in that order. The Hong
 * Kong fields are not part of that text.
 */
using System.Linq;
using System.Text;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// 知会事项
    /// </summary>
    public class TriggerAction
    {
        /// <summary>
        /// 触发类型（推价格变动、推动态盈亏价格变动、指定策略属性值变动）
        /// </summary>
        public MonitorType MonitorType { get; set; }
        /// <summary>
        /// 报价方式（固定报价、相对报价）
        /// </summary>
        public EntrustPriceType EntrustPriceType { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }
        /// <summary>
        /// 委托价偏移
        /// </summary>
        public int EntrustPriceOffset { get; set; }
        /// <summary>
        /// 委托数量类型（按合约数量，按金额）
        /// </summary>
        public EntrustAmountType EntrustAmountType { get; set; }
        /// <summary>
        /// 指定合约数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 指定委托金额
        /// </summary>
        public double EntrustBalance { get; set; }

        /// <summary>
        /// 港股的委托参数(交易属性、执行属性、时效)
        /// </summary>
        public string HKEntrustProp { get; set; }

        /// <summary>
        /// 港股的委托盘口档位(LV1-Lv10)
        /// </summary>
        public string HKPriceLevelInfo { get; set; }


        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            // 报价方式
            str.Append(EnumHelper.GetDescription(this.EntrustPriceType));
            // Fixed prices show the price itself; for other price modes only a nonzero offset is
            // shown, e.g. an offset of 3 appends ":3Tick" and an offset of 0 appends nothing.
            if (this.EntrustPriceType == EntrustPriceType.FixedPrice)
            {
                str.Append(string.Format(":{0}", this.EntrustPrice));
            }
            else
            {
                if (this.EntrustPriceOffset != 0)  // 偏移不为0显示偏移
                {
                    str.Append(string.Format(":{0}Tick", this.EntrustPriceOffset));
                }
            }

            //触发类型
            if (MonitorType != null)
            {
                // MonitorType is a nullable reference, and a missing trigger type simply leaves
                // its part out.
                str.Append(MonitorType.Description);
            }



            // 委托数量类型
            str.Append(EnumHelper.GetDescription(this.EntrustAmountType));

            // 数量类型
            if (this.EntrustAmountType == EntrustAmountType.FixedAmount)
            {
                // Lots are shown as a count followed by 手, and a fixed balance as a number
                // followed by 万; any other amount mode shows only its description.
                str.Append(string.Format(":{0}手", this.EntrustAmount));
            }
            else if (this.EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                str.Append(string.Format(":{0}万", this.EntrustBalance));
            }

            return str.ToString();
        }
    }

}
