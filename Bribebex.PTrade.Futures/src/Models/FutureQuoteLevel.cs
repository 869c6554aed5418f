/*
 * One price level of a quote, a price with its amount, both raising change notifications through
 * BindableBase for data binding.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.Models
{
    public class FutureQuoteLevel : BindableBase
    {
        public double Price
        {
            get { return GetValue<double>(()=> Price); }
            set { SetValue(()=> Price, value); }
        }

        public long Amount
        {
            get { return GetValue<long>(()=> Amount); }
            set { SetValue(()=> Amount, value); }
        }
    }
}
