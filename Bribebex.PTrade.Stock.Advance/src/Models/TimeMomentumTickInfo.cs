/*
 * Holds three intraday figures as bindable decimal properties stored through the base class's
 * GetValue/SetValue: the day's change percentage, the total traded amount and a total balance. It
 * performs no calculation and does not check that the values agree with one another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 时间 选股 分时条件集合
    /// </summary>
    public class TimeMomentumTickInfo : BindableBase
    {
        #region 分时数量参数

        /// <summary>
        /// 今日涨跌幅(%)
        /// </summary>
        public decimal ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }
        /// <summary>
        /// 总成交金额
        /// </summary>
        public decimal TotalAmount
        {
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }
        /// <summary>
        /// 本次不平仓总金额
        /// </summary>
        public decimal TotalBalance
        {
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }

        #endregion 分时数量参数
    }
}
