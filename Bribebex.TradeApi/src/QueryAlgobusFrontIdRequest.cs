/*
 * Request built from a user that carries three strings: BrokerNo, StockAccount and TransType.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public class QueryAlgobusFrontIdRequest : Request
    {
        public QueryAlgobusFrontIdRequest(IUser user) : base(user)
        {
        }
        public string BrokerNo { get; set; }
        public string StockAccount { get; set; }
        public string TransType { get; set; }
    }
}
