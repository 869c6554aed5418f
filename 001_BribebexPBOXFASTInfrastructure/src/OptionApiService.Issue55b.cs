using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// The simple basket's request-numbered option orders (019 BasketSimpleViewModel): each goes to
    /// the user's option API as EntrustAsync does.
    /// </summary>
    public partial class OptionApiService
    {
        public Task<int> ExerciseCoveredTransferAsync(OptionTransferRequest request, int requestId)
        {
            return this.User.Api is OptionPTradeApi ? ((OptionPTradeApi)this.User.Api).ExerciseCoveredTransferAsync(request, requestId) : ((OptionApi)this.User.Api).ExerciseCoveredTransferAsync(request, requestId);
        }

        public Task<int> AbandonEntrustAsync(OptionAbandonEntrustRequest request, int requestId)
        {
            return this.User.Api is OptionPTradeApi ? ((OptionPTradeApi)this.User.Api).AbandonEntrustAsync(request, requestId) : ((OptionApi)this.User.Api).AbandonEntrustAsync(request, requestId);
        }

        public Task<int> ExercisEntrustAsync(OptionExercisEntrustRequest request, int requestId)
        {
            return this.User.Api is OptionPTradeApi ? ((OptionPTradeApi)this.User.Api).ExercisEntrustAsync(request, requestId) : ((OptionApi)this.User.Api).ExercisEntrustAsync(request, requestId);
        }

        public Task<int> EntrustDatedRequestAsync(OptionEntrustDatedRequest request, int requestId)
        {
            return this.User.Api is OptionPTradeApi ? ((OptionPTradeApi)this.User.Api).EntrustDatedRequestAsync(request, requestId) : ((OptionApi)this.User.Api).EntrustDatedRequestAsync(request, requestId);
        }

        public Task<int> EnterRecordAbandonAsync(OptionWaiveEnterRequeset request, int requestId)
        {
            return this.User.Api is OptionPTradeApi ? ((OptionPTradeApi)this.User.Api).EnterRecordAbandonAsync(request, requestId) : ((OptionApi)this.User.Api).EnterRecordAbandonAsync(request, requestId);
        }
    }

    public partial class OptionUser
    {
        /// <summary>期权放弃入组：经本用户的期权接口服务送出</summary>
        public Task<int> OptionEnterRecordAbandonAsync(OptionWaiveEnterRequeset request, int requestId)
        {
            return OptionApiService.EnterRecordAbandonAsync(request, requestId);
        }
    }
}
