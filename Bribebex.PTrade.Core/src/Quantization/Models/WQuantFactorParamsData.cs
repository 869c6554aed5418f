/*
 * Holds one parameter as three strings, a key, a display name and a value, each read and written
 * through the base class's GetValue and SetValue rather than a field.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class WQuantFactorParamsData : BindableBase
    {
        public WQuantFactorParamsData()
        {
        }

        #region 系统属性
        /// <summary>
        /// 参数键
        /// </summary>
        public string ParamKey
        {
            get { return GetValue<string>(() => ParamKey); }
            set { SetValue(() => ParamKey, value); }
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ParamName
        {
            get { return GetValue<string>(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public string ParamValue
        {
            // Stored as a string whatever kind of value the parameter has, so the caller must
            // parse numbers.
            get { return GetValue<string>(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }
        #endregion
    }
}
