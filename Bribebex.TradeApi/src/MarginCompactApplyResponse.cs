/*
 * Carries one value from a forced-liquidation request, the total interest on frozen funds, as a
 * bindable double stored through GetValue/SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///  强制平仓申请返回结果
    /// </summary>
    public class MarginCompactApplyResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 冻结资金总利息
        /// </summary>
        public double FrozenTotalInterest 
        {
            get { return GetValue(() => FrozenTotalInterest); }
            set { SetValue(() => FrozenTotalInterest, value); } 
        }
    }
}
