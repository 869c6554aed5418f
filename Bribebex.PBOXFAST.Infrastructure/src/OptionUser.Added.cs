using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class OptionUser
    {
        /// <summary>
        /// 期权交易查询 (023 TradeQueryPNLViewModel): the settle profit-and-loss query, through the
        /// account's option API; the caller reads the typed reply.
        /// </summary>
        public async Task<Reply> OptionTradeQuery(OptionSettleProfitQueryRequest request)
        {
            return await Api.OptionSettleProfitQuery(request);
        }

        /// <summary>期权放弃入组：经本用户的期权接口服务送出</summary>
        public Task<int> OptionEnterRecordAbandonAsync(OptionWaiveEnterRequeset request, int requestId)
        {
            return OptionApiService.EnterRecordAbandonAsync(request, requestId);
        }
    }
}
