/*
 * Holds one bindable row of the risk-element table: a checkbox state plus the number, key, display
 * text and remark taken from config. Each property stores and raises changes through the base
 * class's GetValue/SetValue, keyed by a lambda naming the property.
 */
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 风控筛选Vm
    /// </summary>
    public class RemoveRiskElementVm : ViewModelBase
    {
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsChecked
        {
            // The table reads this state to set the strategy's risk fields and writes it to the
            // user config as "True"/"False".
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 元素序号
        /// </summary>
        public string ElementNo
        {
            get { return GetValue(() => ElementNo); }
            set { SetValue(() => ElementNo, value); }
        }

        /// <summary>
        /// 元素键
        /// </summary>
        public string ElementKey
        {
            // This key matches a row to its risk field, its user-config entry and RiskReduce
            // payloads.
            get { return GetValue(() => ElementKey); }
            set { SetValue(() => ElementKey, value); }
        }

        /// <summary>
        /// 元素值
        /// </summary>
        public string ElementValue
        {
            get { return GetValue(() => ElementValue); }
            set { SetValue(() => ElementValue, value); }
        }

        /// <summary>
        /// 元素备注
        /// </summary>
        public string ElementRemark
        {
            get { return GetValue(() => ElementRemark); }
            set { SetValue(() => ElementRemark, value); }
        }
    }
}
