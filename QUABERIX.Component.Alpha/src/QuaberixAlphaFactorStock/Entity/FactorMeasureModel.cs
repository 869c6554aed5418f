/*
 * Holds the measured figures for one factor model as a bindable row. There are five doubles, Q1 to
 * Q5, and a combined Q1ANDQ5 double. String columns hold the annual rate, month, stop time,
 * quarter, year and several month-named columns. Apart from BackTestReult, every member stores its
 * value through the inherited GetValue and SetValue helpers, keyed by a lambda that names the
 * property. The period and rate columns are strings, so any formatting or rounding of those
 * figures must happen before they are assigned.
 */
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class FactorMeasureModel : ViewModelBase
    {
        /// <summary>
        /// A plain auto-property kept outside the base-class store. It holds the linked back-test
        /// result by reference and is null until a caller assigns it.
        /// </summary>
        public BackTestResult BackTestReult { get; set; }

        public string Id
        {
            get
                => GetValue<string>(() => Id);
            set
                => SetValue<string>(() => Id, value);
        }

        public string ModelName
        {
            get
                => GetValue<string>(() => ModelName);
            set
                => SetValue<string>(() => ModelName, value);
        }

        /// <summary>
        /// Q1 through Q5 are doubles, so callers can compute on them directly, unlike the string
        /// columns further down.
        /// </summary>
        public double Q1
        {
            get
                => GetValue<double>(() => Q1);
            set
                => SetValue<double>(() => Q1, value);
        }

        public double Q2
        {
            get
                => GetValue<double>(() => Q2);
            set
                => SetValue<double>(() => Q2, value);
        }

        public double Q3
        {
            get
                => GetValue<double>(() => Q3);
            set
                => SetValue<double>(() => Q3, value);
        }

        public double Q4
        {
            get
                => GetValue<double>(() => Q4);
            set
                => SetValue<double>(() => Q4, value);
        }

        public double Q5
        {
            get
                => GetValue<double>(() => Q5);
            set
                => SetValue<double>(() => Q5, value);
        }

        /// <summary>
        /// Set independently of Q1 and Q5; nothing here derives it from them. A caller that changes
        /// Q1 or Q5 must also update this value, or the row will show figures that disagree.
        /// </summary>
        public double Q1ANDQ5
        {
            get
                => GetValue<double>(() => Q1ANDQ5);
            set
                => SetValue<double>(() => Q1ANDQ5, value);
        }

        /// <summary>
        /// Kept as text, so assigning it does no numeric check, parsing or rounding.
        /// </summary>
        public string YearRate
        {
            get
                => GetValue<string>(() => YearRate);
            set
                => SetValue<string>(() => YearRate, value);
        }

        public string Month
        {
            get
                => GetValue<string>(() => Month);
            set
                => SetValue<string>(() => Month, value);
        }

        public string StopTime
        {
            get
                => GetValue<string>(() => StopTime);
            set
                => SetValue<string>(() => StopTime, value);
        }

        public string Quarter
        {
            get
                => GetValue<string>(() => Quarter);
            set
                => SetValue<string>(() => Quarter, value);
        }

        public string Year
        {
            get
                => GetValue<string>(() => Year);
            set
                => SetValue<string>(() => Year, value);
        }

        public string TwelveMonth
        {
            get
                => GetValue<string>(() => TwelveMonth);
            set
                => SetValue<string>(() => TwelveMonth, value);
        }

        /// <summary>
        /// August, September and October are fixed month-named columns. They are separate strings,
        /// and nothing in this class links them to Month, TwelveMonth or the three columns below.
        /// </summary>
        public string August
        {
            get
                => GetValue<string>(() => August);
            set
                => SetValue<string>(() => August, value);
        }

        public string September
        {
            get
                => GetValue<string>(() => September);
            set
                => SetValue<string>(() => September, value);
        }

        public string October
        {
            get
                => GetValue<string>(() => October);
            set
                => SetValue<string>(() => October, value);
        }

        /// <summary>
        /// TailenderMonth, PenulMonth and AntepenulMonth are independent strings. Each must be
        /// filled by the caller; none is computed from another member.
        /// </summary>
        public string TailenderMonth
        {
            get
                => GetValue<string>(() => TailenderMonth);
            set
                => SetValue<string>(() => TailenderMonth, value);
        }

        public string PenulMonth
        {
            get
                => GetValue<string>(() => PenulMonth);
            set
                => SetValue<string>(() => PenulMonth, value);
        }

        public string AntepenulMonth
        {
            get
                => GetValue<string>(() => AntepenulMonth);
            set
                => SetValue<string>(() => AntepenulMonth, value);
        }
    }
}
