/*
 * Pairs a trade number and strategy name with the entrust query response for that order, as a
 * bindable model whose response object is left out of JSON.
 */
using Bribebex.TradeApi;
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class MultiStrategyTradeEntrustInfo : BindableBase
    {
        public string TradeNo
        {
            get { return GetValue(() => TradeNo); }
            set { SetValue(() => TradeNo, value); }
        }
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
        [JsonIgnore]
        public EntrustQryResponse EntrustQryResponse
        {
            get { return GetValue(() => EntrustQryResponse); }
            set { SetValue(() => EntrustQryResponse, value); }
        }

        public MultiStrategyTradeEntrustInfo()
        {
            // Starts with an empty response so readers and bindings see a non-null object before a
            // real one is assigned.
            EntrustQryResponse = new EntrustQryResponse();
        }
    }
}
