/*
 * Holds one named parameter for the ZALBELIX factor as key, name and value strings, bindable
 * through the inherited GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class ZALBELIXFactorParamsData : BindableBase
    {
        public ZALBELIXFactorParamsData()
        {
        }

        public string ParamKey
        {
            get { return GetValue(() => ParamKey); }
            set { SetValue(() => ParamKey, value); }
        }

        public string ParamName
        {
            get { return GetValue(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }

        public string ParamValue
        {
            // The value is kept as a string, so any parsing into numbers is left to the code that
            // reads it.
            get { return GetValue(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }
    }
}
