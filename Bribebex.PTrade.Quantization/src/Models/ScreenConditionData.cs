/*
 * A bindable row describing one screening rule: a checked flag, a field key and value, a type, a
 * numeric threshold and a condition. All of these sit in the inherited store, and none is
 * validated or combined here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class ScreenConditionData : BindableBase
    {
        public ScreenConditionData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string ScreenFieldKey
        {
            get { return GetValue(() => ScreenFieldKey); }
            set { SetValue(() => ScreenFieldKey, value); }
        }

        public string ScreenFieldValue
        {
            get { return GetValue(() => ScreenFieldValue); }
            set { SetValue(() => ScreenFieldValue, value); }
        }

        public string ScreenType
        { 
            get { return GetValue(() => ScreenType); } 
            set { SetValue(() => ScreenType, value); } 
        }

        /// <summary>
        /// ScreenValue is the only numeric member; the key, type and condition stay strings, so any
        /// matching against them is textual.
        /// </summary>
        public double ScreenValue
        {
            get { return GetValue(() => ScreenValue); }
            set { SetValue(() => ScreenValue, value); }
        }

        public string ScreenCondition
        {
            get { return GetValue(() => ScreenCondition); }
            set { SetValue(() => ScreenCondition, value); }
        }
    }
}
