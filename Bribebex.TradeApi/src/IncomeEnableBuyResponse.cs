/*
 * Holds a single buyable amount, kept through the BindableBase GetValue/SetValue pair rather than
 * in a backing field.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 信用账户担保品可买数量查询Response
    /// </summary>
    public class IncomeEnableBuyResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 可买数量
        /// </summary>
        public int EnableBuyAmount
        {
            get { return GetValue(() => EnableBuyAmount); }
            set { SetValue(() => EnableBuyAmount, value); }
        }
    }
}
