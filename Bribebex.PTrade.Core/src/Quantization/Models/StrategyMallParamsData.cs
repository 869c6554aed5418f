/*
 * Holds one key/value parameter of a mall strategy, with an id and a check flag for selecting it
 * in a list, all stored through the bindable base and keyed by each property's own lambda.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class StrategyMallParamsData : BindableBase
    {
        public StrategyMallParamsData()
        {

        }
        /// <summary>
        /// 选中标识
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 参数id
        /// </summary>
        public string ID
        {
            get { return GetValue(() => ID); }
            set { SetValue(() => ID, value); }
        }
        /// <summary>
        /// 参数key值
        /// </summary>
        public string ParamKey
        {
            get { return GetValue(() => ParamKey); }
            set { SetValue(() => ParamKey, value); }
        }
        /// <summary>
        /// 参数值
        /// </summary>
        public string ParamValue
        {
            // The value is plain text whatever parameter it belongs to; any typing happens outside
            // this class.
            get { return GetValue(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }
    }
}
