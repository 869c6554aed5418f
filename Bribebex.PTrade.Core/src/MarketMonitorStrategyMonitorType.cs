/*
 * Describes which way a triggered order goes: EntrustBS is the side ('1' buy, '2' sell),
 * EntrustType is the order category, and Description is the text shown in the action column. Each
 * property raises change notifications through BindableBase.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 监控类型
    /// </summary>
    public class MarketMonitorStrategyMonitorType : BindableBase
    {
        /// <summary>
        /// 委托方向 1=买入,2=卖出
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => this.EntrustBS); }
            set { SetValue(() => this.EntrustBS, value); }
        }
        /// <summary>
        /// 委托类别
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => this.EntrustType); }
            set { SetValue(() => this.EntrustType, value); }
        }
        /// <summary>
        /// 描述性文字
        /// </summary>
        public string Description
        {
            get { return GetValue(() => Description); }
            set { SetValue(() => Description, value); }
        }

    }
}
