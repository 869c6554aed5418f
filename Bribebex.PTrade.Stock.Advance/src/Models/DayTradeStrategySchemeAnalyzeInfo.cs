/*
 * Holds one day's income and a running total for a day-trade scheme, each stored through the base
 * class's GetValue/SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class DayTradeStrategySchemeAnalyzeInfo : BindableBase
    {
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 收益金额
        /// </summary>
        public double Income
        {
            get { return GetValue(() => Income); }
            set { SetValue(() => Income, value); }
        }

        /// <summary>
        /// Nothing here derives TotalIncome from Income; the code that fills the record sets both.
        /// </summary>
        public double TotalIncome
        {
            get { return GetValue(() => TotalIncome);}
            set { SetValue(() => TotalIncome, value);}
        }
    }
}
