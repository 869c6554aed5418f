/*
 * Holds one back-test entrust record as a bindable object for display. Every member is stored
 * through the inherited GetValue/SetValue pair, each call passing a lambda that names the property
 * itself, so no backing fields are declared here.
 */
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;


namespace Bribebex.PTrade.Quantization.Models
{
    public class BackTestEntrustData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// The constructor sets nothing, so every property starts with whatever GetValue yields for
        /// a value that was never set.
        /// </summary>
        public BackTestEntrustData()
        {

        }
        public string EntrustDate
        {
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }

        public string EntrustTitle
        {
            get { return GetValue(() => EntrustTitle); }
            set { SetValue(() => EntrustTitle, value); }
        }
        public string EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// Price, amount, balance and fee are kept as strings rather than numbers, so any parsing,
        /// rounding or formatting happens in the code that fills or reads this record.
        /// </summary>
        public string BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        public string BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public string BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public string EntrustFee
        {
            get { return GetValue(() => EntrustFee); }
            set { SetValue(() => EntrustFee, value); }
        }

        /// <summary>
        /// Operation is the only non-string member of this record.
        /// </summary>
        public bool Operation
        {
            get { return GetValue(() => Operation); }
            set { SetValue(() => Operation, value); }
        }
    }
}
