/*
 * Holds one factor parameter as three bindable strings: a key, a display name and a value. Each
 * one is stored through BindableBase GetValue/SetValue, keyed by a lambda naming the property. The
 * value is kept as text, so any numeric use needs parsing by the caller.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models {
    //因子参数模型
    public class WQuantFactorParamsData : BindableBase {
        #region Construct
        public WQuantFactorParamsData() {
        }
        #endregion

        #region Public Property

        //参数key
        public string ParamKey {
            get { return GetValue(() => ParamKey); }
            set { SetValue(() => ParamKey, value); }
        }
        //参数显示名称
        public string ParamName {
            get { return GetValue(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }
        //参数值
        public string ParamValue {
            get { return GetValue(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }
        #endregion

    }
}
