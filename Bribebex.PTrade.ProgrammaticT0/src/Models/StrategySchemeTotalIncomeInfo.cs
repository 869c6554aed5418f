/*
 * Holds one total income sample for a scheme as bindable properties: an integer date, a time
 * string and the income amount as a double, the item type of StrategySchemeInfo.TotalIncomeData.
 */
namespace Bribebex.PTrade.ProgrammaticT0.Models
{
    public class StrategySchemeTotalIncomeInfo : Bribebex.WPF.Core.BindableBase
    {
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public string CurrTime
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        public double TotalIncome
        {
            get { return GetValue(() => TotalIncome); }
            set { SetValue(() => TotalIncome, value); }
        }
    }
}
