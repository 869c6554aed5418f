using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 历史融券: FastTradeViewModel's short-sale history tab (Constant.TOOL_SPDT_HISTORY), the credit account's
    /// repaid short-sale compacts (query type '1'), beside 033's QueryUnClearSecurityViewModel, its open ones.
    /// </summary>
    [Export("QueryClearSecurityViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryClearSecurityViewModel : ListQueryPlugin<MarginCompactQryResponse>
    {
        protected override Task<Reply<MarginCompactQryResponse>> Query() =>
            CreUser.Api.QueryMarginCompact(new MarginCompactQryRequest(CreUser) { CompactType = '1', QueryType = '1' });
    }
}
