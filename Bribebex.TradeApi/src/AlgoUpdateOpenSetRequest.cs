/*
 * Holds an update of algo open settings for one strategy, with broker, stock account and a
 * free-text settings value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class AlgoUpdateOpenSetRequest : Request
    {
        public AlgoUpdateOpenSetRequest(IUser user) : base(user)
        {
            // Created here so callers can add to it without a null check.
            AlgoOpenSets = new List<QueryAlgoOpenSetResponse>();
        }

        /// <summary>
        /// Uses the open-set query response type, so entries read back from that query can be
        /// placed here as they are.
        /// </summary>
        public List<QueryAlgoOpenSetResponse> AlgoOpenSets { get; set; }
        public string BackType { get; set; }
        public string BrokerNo { get; set; }
        public string SetsText { get; set; }
        public string StockAccount { get; set; }
        public int StrategyId { get; set; }
    }
}
