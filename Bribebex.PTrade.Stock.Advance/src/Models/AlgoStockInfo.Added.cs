using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// What the algo order panel's confirm (AlgoEntrustViewModel.ConfirmEntrust) checks on each
    /// chosen stock: its priority, its share of the order and, for a day-trade scheme, its times.
    /// </summary>
    public partial class AlgoStockInfo
    {
        public string PriorityLevel
        {
            get => GetValue(() => PriorityLevel);
            set => SetValue(() => PriorityLevel, value);
        }

        /// <summary>Its share of the chosen stocks' worth, in percent (CalculateProportions).</summary>
        public double Percent
        {
            get => GetValue(() => Percent);
            set => SetValue(() => Percent, value);
        }

        public DateTime? BeginTime
        {
            get => GetValue(() => BeginTime);
            set => SetValue(() => BeginTime, value);
        }

        public DateTime? EndTime
        {
            get => GetValue(() => EndTime);
            set => SetValue(() => EndTime, value);
        }
    }
}
