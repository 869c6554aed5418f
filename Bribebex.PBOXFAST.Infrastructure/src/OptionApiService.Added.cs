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

        /// <summary>备兑转平仓，按请求编号回报</summary>
        public int OptionCoveredCoverTransferAsync(OptionCoveredCoverTransferRequest request, int requestId)
        {
            if (this.User.Api is OptionPTradeApi)
            {
                return ((OptionPTradeApi)this.User.Api).OptionCoveredCoverTransferAsync(request, requestId);
            }
            return ((OptionApi)this.User.Api).OptionCoveredCoverTransferAsync(request, requestId);
        }
    }
}
