/*
 * Holds summary statistics for one monitor, named by MonitorName, as bindable properties. Values
 * are stored through ViewModelBase's GetValue/SetValue, keyed by each property expression. The
 * class computes nothing; callers fill in the values.
 */
using TORREBEX.WPF.Core;
using System.Windows;

namespace SELLAFEN.CorrelationAnalysis
{
    public class CorrelationStatisticsModel : ViewModelBase
    {
        public string MonitorName
        {
            get
            {
                return GetValue<string>(() => MonitorName);
            }
            set
            {
                SetValue<string>(() => MonitorName, value);
            }
        }

        /// <summary>
        /// Each statistic is a nullable decimal. It reads as null until a caller assigns it and can
        /// be set back to null to show no value.
        /// </summary>
        public decimal? TotalVariance
        {
            get { return GetValue<decimal?>(() => TotalVariance); }
            set { SetValue<decimal?>(() => TotalVariance, value); }
        }

        public decimal? TotalStandardDeviation
        {
            get { return GetValue<decimal?>(() => TotalStandardDeviation); }
            set { SetValue<decimal?>(() => TotalStandardDeviation, value); }
        }

        public decimal? TotalAvg
        {
            get { return GetValue<decimal?>(() => TotalAvg); }
            set { SetValue<decimal?>(() => TotalAvg, value); }
        }

        public decimal? TotalMax
        {
            get { return GetValue<decimal?>(() => TotalMax); }
            set { SetValue<decimal?>(() => TotalMax, value); }
        }

        public decimal? TotalMin
        {
            get { return GetValue<decimal?>(() => TotalMin); }
            set { SetValue<decimal?>(() => TotalMin, value); }
        }

        /// <summary>
        /// ThreeFourthsValue and OneFourthsValue are stored exactly like the totals; nothing here
        /// links them to the other values.
        /// </summary>
        public decimal? ThreeFourthsValue
        {
            get { return GetValue<decimal?>(() => ThreeFourthsValue); }
            set { SetValue<decimal?>(() => ThreeFourthsValue, value); }
        }

        public decimal? OneFourthsValue
        {
            get { return GetValue<decimal?>(() => OneFourthsValue); }
            set { SetValue<decimal?>(() => OneFourthsValue, value); }
        }
    }
}
