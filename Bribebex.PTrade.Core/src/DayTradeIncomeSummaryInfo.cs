/*
 * Bindable holder for day-trade summary figures: business balance and fare, hodiernal income and
 * rate, market value, income, and detail and success counts. It calculates nothing itself; each
 * setter only stores its value and raises change notification.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public class DayTradeIncomeSummaryInfo : BindableBase {
        public double BusinessBalance {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public double BusinessFare {
            get { return GetValue(() => BusinessFare); }
            set { SetValue(() => BusinessFare, value); }
        }

        public double HodiernalIncome {
            get { return GetValue(() => HodiernalIncome); }
            set { SetValue(() => HodiernalIncome, value); }
        }

        public double HodiernalIncomeRate {
            get { return GetValue(() => HodiernalIncomeRate); }
            set { SetValue(() => HodiernalIncomeRate, value); }
        }

        public double MarkeValue {
            get { return GetValue(() => MarkeValue); }
            set { SetValue(() => MarkeValue, value); }
        }

        public double Income {
            get { return GetValue(() => Income); }
            set { SetValue(() => Income, value); }
        }

        public int DetailCount {
            get { return GetValue(() => DetailCount); }
            set { SetValue(() => DetailCount, value); }
        }

        public int SuccessCount {
            get { return GetValue(() => SuccessCount); }
            set { SetValue(() => SuccessCount, value); }
        }

        /// <summary>
        /// SuccessRate is stored independently, and nothing here ties it to SuccessCount or
        /// DetailCount.
        /// </summary>
        public double SuccessRate {
            get { return GetValue(() => SuccessRate); }
            set { SetValue(() => SuccessRate, value); }
        }
    }
}
