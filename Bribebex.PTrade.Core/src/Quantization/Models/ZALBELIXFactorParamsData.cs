/*
 * Holds one factor parameter as a key, a display name and a value, each a string stored through
 * the BindableBase GetValue and SetValue helpers.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// KSAI因子数值
    /// </summary>
    public class ZALBELIXFactorParamsData : BindableBase
    {
        /// <summary>
        /// 初始化<see cref="ZALBELIXFactorParamsData"/>的新实例。
        /// </summary>
        public ZALBELIXFactorParamsData()
        {
             
        }

        /// <summary>
        /// 参数Key
        /// </summary>
        public string ParamKey
        {
            get { return GetValue(() => ParamKey); }
            set { SetValue(() => ParamKey, value); }
        }

        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParamName
        {
            get { return GetValue(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public string ParamValue
        {
            // The value stays text; nothing here parses or range-checks it, so code that needs a
            // number must convert it itself.
            get { return GetValue(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }
    }
}
