/*
 * Carries one holding row for display: all values except Fee arrive as already formatted strings,
 * and every setter goes through ModelBase.SetProperty, which stores the value and raises
 * PropertyChanged only when it differs from the current one.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class HoldingDetailModel:ModelBase
    {
        private string date;
        public string Date
        {
            get { return date; }
            // No property name is passed, so the event carries a null name, which WPF bindings
            // treat as a change to every property of this object.
            set { SetProperty<string>(ref date, value); }
        }

        private string time;
        public string Time
        {
            get { return time; }
            set { SetProperty<string>(ref time, value); }
        }

        private string stockCode;
        public string StockCode
        {
            get { return stockCode; }
            set { SetProperty<string>(ref stockCode, value); }
        }

        private string lastPrice;
        public string LastPrice
        {
            get { return lastPrice; }
            set { SetProperty<string>(ref lastPrice, value); }
        }

        private string holding;
        public string Holding
        {
            get { return holding; }
            set { SetProperty<string>(ref holding, value); }
        }

        private string openAvgPrice;
        public string OpenAvgPrice
        {
            get { return openAvgPrice; }
            set { SetProperty<string>(ref openAvgPrice, value); }
        }

        private string marketValue;
        public string MarketValue
        {
            get { return marketValue; }
            set { SetProperty<string>(ref marketValue, value); }
        }

        private string accumulatedEarning;
        public string AccumulatedEarning
        {
            get { return accumulatedEarning; }
            set { SetProperty<string>(ref accumulatedEarning, value); }
        }

        /// <summary>
        /// Fee alone is numeric; decimal equality is by value, so setting 1.0 after 1.00 counts as
        /// no change and raises nothing.
        /// </summary>
        private decimal fee;
        public decimal Fee
        {
            get { return fee; }
            set { SetProperty<decimal>(ref fee, value); }
        }
    }
}
