/*
 * Bindable futures quote whose properties raise change notifications through BindableBase's
 * GetValue/SetValue. PriceTick is the one property with a side effect: storing it recomputes
 * StringFormat from the tick's precision. Views can then show prices with as many decimals as the
 * contract's tick needs. Bid and Offer each hold a single FutureQuoteLevel rather than a depth
 * list.
 */
using Bribebex.PTrade.Futures.Converters;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.Models
{
    public class FutureQuote : BindableBase
    {
        public string ContractCode
        {
            get { return GetValue<string>(()=> ContractCode); }
            set { SetValue(()=> ContractCode, value); }
        }

        public string ContractName
        {
            get { return GetValue<string>(()=> ContractName); }
            set { SetValue(()=> ContractName, value); }
        }

        public double PriceTick
        {
            get { return GetValue<double>(()=> PriceTick); }
            set
            {
                // FormatChange is handed to SetValue, so StringFormat follows each new tick.
                SetValue(()=> PriceTick, value, FormatChange);
            }
        }

        public string StringFormat
        {
            get { return GetValue<string>(()=> StringFormat); }
            set { SetValue(()=> StringFormat, value); }
        }

        public double LastPrice
        {
            get { return GetValue<double>(()=> LastPrice); }
            set { SetValue(()=> LastPrice, value); }
        }

        public double Change
        {
            get { return GetValue<double>(()=> Change); }
            set { SetValue(()=> Change, value); }
        }

        public double ChangePct
        {
            get { return GetValue<double>(()=> ChangePct); }
            set { SetValue(()=> ChangePct, value); }
        }

        public double UpPrice
        {
            get { return GetValue<double>(()=> UpPrice); }
            set { SetValue(()=> UpPrice, value); }
        }

        public double DownPrice
        {
            get { return GetValue<double>(()=> DownPrice); }
            set { SetValue(()=> DownPrice, value); }
        }

        public FutureQuoteLevel Bid
        {
            get { return GetValue<FutureQuoteLevel>(()=> Bid); }
            set { SetValue(()=> Bid, value); }
        }

        public FutureQuoteLevel Offer
        {
            get { return GetValue<FutureQuoteLevel>(()=> Offer); }
            set { SetValue(()=> Offer, value); }
        }

        private void FormatChange()
        {
            var converter = new PrecisionConverter();
            // The converter's result is unboxed straight to int, so PrecisionConverter must return
            // a boxed int for a double input.
            var result = (int)converter.Convert(PriceTick, null, null, null);
            // Prefixing "F" gives a standard .NET fixed-point format string: if the converter
            // returns 2, StringFormat is "F2" and 3.5 displays as "3.50".
            StringFormat = string.Format("{0}{1}", "F", result);
        }
    }
}
