/*
 * Describes one selectable trade number by index, display name and key, each held in the
 * BindableBase value store through GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    public partial class BasketTradeNoInfo : BindableBase
    {
        public int TradeNoIndex
        {
            // The lambda names the property whose stored value is read.
            get { return GetValue<int>(() => TradeNoIndex); }
            set { SetValue<int>(() => TradeNoIndex, value); }
        }

        public string TradeNoName
        {
           get { return GetValue<string>(() => TradeNoName); }
            set { SetValue<string>(() => TradeNoName, value); }
        }

        public string TradeNoKey
        {
            get { return GetValue<string>(() => TradeNoKey); }
            set { SetValue<string>(() => TradeNoKey, value); }
        }
    }
}
