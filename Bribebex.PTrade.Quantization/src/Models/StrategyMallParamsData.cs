/*
 * Holds one selectable strategy parameter as a bindable row: an ID, a key and its value, plus a
 * checked flag. Each property reads and writes through BindableBase's GetValue and SetValue, keyed
 * by the property expression, and no property depends on another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class StrategyMallParamsData : BindableBase
    {
        public StrategyMallParamsData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => this.IsChecked); }
            set { SetValue(() => this.IsChecked, value); }
        }

        public string ID
        {
            get { return this.GetValue(() => this.ID); }
            set { this.SetValue(() => this.ID, value); }
        }

        public string ParamKey
        {
            get { return this.GetValue(() => this.ParamKey); }
            set { this.SetValue(() => this.ParamKey, value); }
        }

        public string ParamValue
        {
            get { return GetValue(() => this.ParamValue); }
            set { SetValue(() => this.ParamValue, value); }
        }
    }
}
