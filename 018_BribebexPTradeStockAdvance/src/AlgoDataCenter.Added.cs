using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter
    {
        /// <summary>
        /// Set by the first RefreshUserStrategyList, so the users' data is loaded once.
        /// </summary>
        private bool WiXh9VQb2H;

        /// <summary>
        /// The user's schemes (all of them for scheme code 0), as AlgoDataCenter.5's queries ask.
        /// </summary>
        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(IUser user, long schemeCode)
        {
            QuerySchemeInfoRequest request = new QuerySchemeInfoRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.SchemeCode = schemeCode;
            return await GetApi(user).QuerySchemeInfos(request);
        }
    }
}
