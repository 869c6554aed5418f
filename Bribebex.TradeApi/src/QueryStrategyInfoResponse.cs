/*
 * Holds a strategy query result as two lists, providers and strategy infos, for callers to read or
 * fill.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class QueryStrategyInfoResponse : IResponse
    {
        public List<AlgoStrategyProvider> StrategyProviders { get; set; }
        public List<AlgoStrategyInfo> StrategyInfos { get; set; }

        /// <summary>
        /// Both lists start empty, so readers get zero items rather than null unless a caller
        /// replaces them.
        /// </summary>
        public QueryStrategyInfoResponse()
        {
            StrategyProviders = new List<AlgoStrategyProvider>();
            StrategyInfos = new List<AlgoStrategyInfo>();
        }
    }
}
