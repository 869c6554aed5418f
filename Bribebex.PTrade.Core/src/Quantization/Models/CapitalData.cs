/*
 * Holds one row of capital information as a name and a value, both strings, read and written
 * through the inherited expression-keyed GetValue/SetValue accessors.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class CapitalData : BindableBase
    {
        /// <summary>
        /// 资金项目
        /// </summary>
        public string CapitalName
        {
            get { return GetValue(() => CapitalName); }
            set { SetValue(() => CapitalName, value); }
        }
        /// <summary>
        /// 资金值
        /// </summary>
        public string CapitalValue
        {
            get { return GetValue(() => CapitalValue); }
            set { SetValue(() => CapitalValue, value); }
        }
    }
}
