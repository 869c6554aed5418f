/*
 * Groups RSI strategy monitor rows under one bindable summary object that has its own selection
 * flag, strategy settings and an index. Details holds the rows as an ObservableCollection, which
 * the constructor creates empty so callers can add rows right away. The Sum-prefixed settings are
 * separate values kept beside the rows. No code here copies them into the rows or reads them back
 * from the rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class SumRSIStrategyMonitorData : BindableBase
    {
        /// <summary>
        /// After construction Details is not null, unless its setter is later given null.
        /// </summary>
        public SumRSIStrategyMonitorData()
        {
            Details = new ObservableCollection<RSIStrategyMonitorData>();
        }

        /// <summary>
        /// Assigning a new collection through the setter replaces the instance, and any reference
        /// still held to the old collection keeps pointing to the old one.
        /// </summary>
        public ObservableCollection<RSIStrategyMonitorData> Details
        {
            get { return GetValue<ObservableCollection<RSIStrategyMonitorData>>(() => Details); }
            set { SetValue(() => Details, value); }
        }

        public Boolean IsSumChecked
        {
            get { return GetValue<Boolean>(() => IsSumChecked); }
            set { SetValue(() => IsSumChecked, value); }
        }

        public String SumRSIPeriod
        {
            get { return GetValue<String>(() => SumRSIPeriod ); }
            set { SetValue(() => SumRSIPeriod , value); }
        }

        public String SumKLineAmount
        {
            get { return GetValue<String>(() => SumKLineAmount); }
            set { SetValue(() => SumKLineAmount, value); }
        }

        public Decimal SumRSIParams
        {
            get { return GetValue<Decimal>(() => SumRSIParams); }
            set { SetValue(() => SumRSIParams, value); }
        }

        public String SumCancelDeviateRate
        {
            get { return GetValue<String>(() => SumCancelDeviateRate); }
            set { SetValue(() => SumCancelDeviateRate, value); }
        }

        public String SumRSIChange
        {
            get { return GetValue<String>(() => SumRSIChange); }
            set { SetValue(() => SumRSIChange, value); }
        }

        public String SumPriceChange
        {
            get { return GetValue<String>(() => SumPriceChange); }
            set { SetValue(() => SumPriceChange, value); }
        }

        public String SumEntrustBS
        {
            get { return GetValue<String>(() => SumEntrustBS); }
            set { SetValue(() => SumEntrustBS, value); }
        }

        /// <summary>
        /// A plain integer with no check against the number of rows in Details.
        /// </summary>
        public int RSIIndex
        {
            get { return GetValue<int>(() => RSIIndex); }
            set { SetValue(() => RSIIndex, value); }
        }

    }
}
