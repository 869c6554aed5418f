using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 可申赎ETF: FastTradeViewModel's ETF tab (Constant.TOOL_KXSL), the counter's ETF list (ISecuApi.QueryETFCode)
    /// without those on the creation and redemption ban list (Status '1').
    /// </summary>
    [Export("QueryETFCodeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryETFCodeViewModel : ListQueryPlugin<ETFCodeQryResponse>
    {
        protected override async Task<Reply<ETFCodeQryResponse>> Query()
        {
            var reply = await SecuUser.Api.QueryETFCode(new ETFCodeQryRequest(SecuUser));
            reply.Result.RemoveAll(e => e.Status == '1');
            return reply;
        }
    }
}
