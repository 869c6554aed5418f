/*
 * Wraps one CF_ArbitrageData with an IsChecked flag that marks it for export.
 */
using SELLAFEN.DataCenter;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_Info:Setting
    {
        /// <summary>
        /// 套利数据
        /// </summary>
        public CF_ArbitrageData CF_ArbitrageData
        {
            get { return GetValue(() => CF_ArbitrageData); }
            set { SetValue(() => CF_ArbitrageData, value); }
        }

        /// <summary>
        /// 是否选中导出
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        } 

        /// <summary>
        /// The wrapper holds the same instance it is given, and a new wrapper always starts
        /// unchecked.
        /// </summary>
        public CF_Info(CF_ArbitrageData a)
        {
            CF_ArbitrageData = a;
            IsChecked = false;
        }

    }
}
