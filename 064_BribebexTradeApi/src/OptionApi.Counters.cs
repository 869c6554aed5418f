using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The subscription (UST), O32 and HTS members of IOptionApi. This API talks to one counter
    /// only: the subscription queries are its own queries, and the exercise calls of the other
    /// counters are not offered, as Logout and Challenge are not.
    /// </summary>
    public partial class OptionApi
    {
        public Task<Reply<OptionQryEntrustResponse>> QueryUstEntrust(OptionQryEntrustRequest request)
        {
            return QueryEntrust(request);
        }

        public Task<Reply<OptionQryDealResponse>> QueryUstDeal(OptionQryDealRequest request)
        {
            return QueryDeal(request);
        }

        public Task<Reply<OptionQryAssetResponse>> QueryUstAsset(OptionQryAssetRequest request)
        {
            return QueryAsset(request);
        }

        public Task<Reply<OptionQryPositionResponse>> QueryUstPosition(OptionQryPositionRequest request)
        {
            return QueryPosition(request);
        }

        public Task<Reply<OptionEntrustResponse>> UstExercise(OptionEntrustRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionWithdrawResponse>> UstExerciseWithdraw(OptionWithdrawRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionQryEntrustResponse>> QueryUstExerciseEntrust(OptionQryEntrustRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionQryEntrustResponse>> QueryUstCoveredEntrust(OptionQryEntrustRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionEntrustResponse>> O32Exercise(OptionEntrustRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionWithdrawResponse>> O32ExerciseWithdraw(OptionWithdrawRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionEntrustResponse>> HTSExercise(OptionEntrustRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<OptionWithdrawResponse>> HTSExerciseWithdraw(OptionWithdrawRequest request)
        {
            throw new NotSupportedException();
        }
    }
}
