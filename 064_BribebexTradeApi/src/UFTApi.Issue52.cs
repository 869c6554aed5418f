using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        // The algo members 018's algo order panel and scheme list call: no UFT function of these
        // pieces does them, so each is sent as PTradeApi's member of the same name sends it.
        public Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfos(QueryStrategyInfoRequest request) => PTrade.QueryStrategyInfos(request);
        public Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameters(QueryStrategyParameterRequest request) => PTrade.QueryStrategyParameters(request);
        public Task<Reply<QuerySchemeInfoResponse>> QueryH5SchemeInfos(QuerySchemeInfoRequest request) => PTrade.QueryH5SchemeInfos(request);
        public Task<Reply<QuerySchemeInsInfoResponse>> QueryH5SchemeInsInfos(QuerySchemeInsInfoRequest request) => PTrade.QueryH5SchemeInsInfos(request);
        public Task<Reply<SchemeTerminateResponse>> SchemeTerminate(SchemeTerminateRequest request) => PTrade.SchemeTerminate(request);
    }
}
