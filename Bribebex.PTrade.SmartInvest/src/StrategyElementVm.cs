/*
 * The view model for one strategy element row, bound by StrategyElementTable. Every property value
 * is stored through ViewModelBase's GetValue and SetValue, keyed by a lambda that names the
 * property.
 */
using TORREBEX.WPF.Core;
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyElementVm : ViewModelBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // Set from the saved user config on load, by StrategyQuery and StrategyReduce
            // messages, and read by OnChecked and SaveStrategyElement.
            get
            {
                return this.GetValue(() => IsChecked);
            }
            set
            {
                this.SetValue(() => IsChecked, value);
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public string ElementNo
        {
            // Taken from the config item's default_element_key attribute.
            get
            {
                return this.GetValue(() => ElementNo);
            }
            set
            {
                this.SetValue(() => ElementNo, value);
            }
        }

        /// <summary>
        /// 要素维度
        /// </summary>
        public string ElementCondition
        {
            // Holds "lt" or "gt" for the four pb/pe keys and the element key itself for every
            // other row.
            get
            {
                return this.GetValue(() => ElementCondition);
            }
            set
            {
                this.SetValue(() => ElementCondition, value);
            }
        }

        /// <summary>
        /// 要素key
        /// </summary>
        public string ElementKey
        {
            get
            {
                return this.GetValue(() => ElementKey);
            }
            set
            {
                this.SetValue(() => ElementKey, value);
            }
        }

        /// <summary>
        /// 要素值
        /// </summary>
        public decimal ElementValue
        {
            // Only the four pb/pe keys carry this value into the strategy, but every row's value
            // is saved to the user config.
            get
            {
                return this.GetValue(() => ElementValue);
            }
            set
            {
                this.SetValue(() => ElementValue, value);
            }
        }

        /// <summary>
        /// 要素单位
        /// </summary>
        public string ElementUnit
        {
            get
            {
                return this.GetValue(() => ElementUnit);
            }
            set
            {
                this.SetValue(() => ElementUnit, value);
            }
        }
    }
}
