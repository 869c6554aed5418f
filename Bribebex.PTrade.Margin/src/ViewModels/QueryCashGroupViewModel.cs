using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 现金全组: the urgent-trade screen's cash-group tab (UrgentTradeViewModel), the credit orders of
    /// the cash group that the order panels send when their cash-group box is checked
    /// (CashGroupProp '2'), asked of the counter under the request's CashGroupProp, as the vote order
    /// lists ask under their order properties (QueryMarginSZVoteEntrustViewModel).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryCashGroupViewModel", typeof(IPlugin))]
    public class QueryCashGroupViewModel : ListQueryPlugin<MarginEntrustQryResponse>
    {
        protected override Task<Reply<MarginEntrustQryResponse>> Query()
        {
            return CreUser.Api.QueryMarginEntrust(new MarginEntrustQryRequest(CreUser) { CashGroupProp = '2' });
        }
    }
}
