/*
 * Groups summary settings with a collection of per-item monitor rows. The constructor creates an
 * empty Details collection, and the Sum fields and RSIIndex sit alongside it as bindable
 * properties. All properties use the base class's GetValue and SetValue.
 */
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class SumRSIStrategyMonitorData : BindableBase
    {
        public SumRSIStrategyMonitorData()
        {
            // Creating the collection here means Details can be enumerated or added to right after
            // construction without a null check.
            this.Details = new ObservableCollection<RSIStrategyMonitorData>();
        }

        /// <summary>
        /// Adding or removing items changes the existing ObservableCollection, which raises its own
        /// CollectionChanged. Assigning a new collection goes through SetValue instead. Code
        /// holding the old reference will not see items put in the replacement, and the setter
        /// accepts null.
        /// </summary>
        public ObservableCollection<RSIStrategyMonitorData> Details
        {
            get { return GetValue(() => Details); }
            set { SetValue(() => Details, value); }
        }

        public bool IsSumChecked
        {
            get { return GetValue(() => IsSumChecked); }
            set { SetValue(() => IsSumChecked, value); }
        }
        public string SumRSIPeriod
        {
            get { return GetValue(() => SumRSIPeriod); }
            set { SetValue(() => SumRSIPeriod, value); }
        }
        public string SumKLineAmount
        {
            get { return GetValue(() => SumKLineAmount); }
            set { SetValue(() => SumKLineAmount, value); }
        }
        /// <summary>
        /// SumRSIParams is a decimal, while the other Sum fields are strings that must be parsed
        /// before use as numbers.
        /// </summary>
        public decimal SumRSIParams
        {
            get { return GetValue(() => SumRSIParams); }
            set { SetValue(() => SumRSIParams, value); }
        }
        public string SumCancelDeviateRate
        {
            get { return GetValue(() => SumCancelDeviateRate); }
            set { SetValue(() => SumCancelDeviateRate, value); }
        }
        public string SumRSIChange
        {
            get { return GetValue(() => SumRSIChange); }
            set { SetValue(() => SumRSIChange, value); }
        }
        public string SumPriceChange
        {
            get { return GetValue(() => SumPriceChange); }
            set { SetValue(() => SumPriceChange, value); }
        }
        public string SumEntrustBS
        {
            get { return GetValue(() => SumEntrustBS); }
            set { SetValue(() => SumEntrustBS, value); }
        }
        /// <summary>
        /// RSIIndex can hold any int. Nothing here ties it to Details or bounds its range.
        /// </summary>
        public int RSIIndex
        {
            get { return GetValue(() => RSIIndex); }
            set { SetValue(() => RSIIndex, value); }
        }
    }
}
