/*
 * Holds one back-test position row as a bindable object, with every property stored through the
 * inherited GetValue/SetValue pair under a lambda that names that property.
 */
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;


namespace Bribebex.PTrade.Quantization.Models
{
    public class BackTestPositionData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// Nothing is set here, so a new row holds whatever GetValue yields for unset values until
        /// a caller fills it in.
        /// </summary>
        public BackTestPositionData()
        {

        }
        public string PositionTitle
        {
            get { return GetValue(() => PositionTitle); }
            set { SetValue(() => PositionTitle, value); }
        }
        public string PositionTime
        {
            get { return GetValue(() => PositionTime); }
            set { SetValue(() => PositionTime, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// Like every other member, this price is text rather than a number, so any arithmetic on
        /// it needs parsing first, and the value is kept exactly as the caller wrote it.
        /// </summary>
        public string LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        public string PositionAmount
        {
            get { return GetValue(() => PositionAmount); }
            set { SetValue(() => PositionAmount, value); }
        }

        public string OpenAvgPrice
        {
            get { return GetValue(() => OpenAvgPrice); }
            set { SetValue(() => OpenAvgPrice, value); }
        }

        public string MarketValue
        {
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }
        /// <summary>
        /// Also a string, so this class enforces no sign or precision rule on it.
        /// </summary>
        public string AccumulatedEarning
        {
            get { return GetValue(() => AccumulatedEarning); }
            set { SetValue(() => AccumulatedEarning, value); }
        }
    }
}
