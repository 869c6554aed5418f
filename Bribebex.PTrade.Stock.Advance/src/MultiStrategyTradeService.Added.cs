using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// What the multi-strategy screen reads of its service and no file holds: the template list it
    /// saves and the counter's multi-strategy data calls.
    /// </summary>
    public partial class MultiStrategyTradeService
    {
        /// <summary>The strategy templates set so far.</summary>
        public static List<IStrategy> MutiStrategyTemplateList => TemplateStrategyDics.Values.ToList();

        /// <summary>Saves multi-strategy data (templates or condition sheets) for the user.</summary>
        public static Task<Reply<MultiStrategyDataSetResponse>> SetAsync(MultiStrategyDataSetRequest request)
        {
            return SecuUser.Api.MultiStrategyDataSet(request);
        }

        /// <summary>Reads the user's multi-strategy data (templates or condition sheets).</summary>
        public static Task<Reply<MultiStrategyDataQryResponse>> QueryAsync(MultiStrategyDataQryRequest request)
        {
            return SecuUser.Api.MultiStrategyDataQry(request);
        }
    }
}
