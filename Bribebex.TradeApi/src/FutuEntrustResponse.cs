/*
 * Holds the outcome of an order entry as plain auto-properties, which do not go through GetValue
 * or SetValue, with status codes kept as single characters.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class FutuEntrustResponse : Response
    {
        public char EntrustStatus { get; set; }
        public char EntrustSubmitStatus { get; set; }
        public string CancleInfo { get; set; }
        public string OrderRef { get; set; }
        public string EntrustNo { get; set; }
        public string EntrustTime { get; set; }
    }
}
