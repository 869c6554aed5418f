using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The subscription (UST), O32 and HTS members of IOptionApi: the subscription queries are
    /// this API's own queries, the exercise calls are OptionPTradeApi's.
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

        // The exercise calls and the exercise and covered-order queries of the subscription (UST),
        // O32 and HTS counters, which no function of this API's pieces does, are sent as
        // OptionPTradeApi's member of the same name sends them: its function number and fields,
        // through UfxFunction on this API's connection and node.
        public Task<Reply<OptionEntrustResponse>> UstExercise(OptionEntrustRequest request) => OptionPTrade.UstExercise(request);
        public Task<Reply<OptionWithdrawResponse>> UstExerciseWithdraw(OptionWithdrawRequest request) => OptionPTrade.UstExerciseWithdraw(request);
        public Task<Reply<OptionQryEntrustResponse>> QueryUstExerciseEntrust(OptionQryEntrustRequest request) => OptionPTrade.QueryUstExerciseEntrust(request);
        public Task<Reply<OptionQryEntrustResponse>> QueryUstCoveredEntrust(OptionQryEntrustRequest request) => OptionPTrade.QueryUstCoveredEntrust(request);
        public Task<Reply<OptionEntrustResponse>> O32Exercise(OptionEntrustRequest request) => OptionPTrade.O32Exercise(request);
        public Task<Reply<OptionWithdrawResponse>> O32ExerciseWithdraw(OptionWithdrawRequest request) => OptionPTrade.O32ExerciseWithdraw(request);
        public Task<Reply<OptionEntrustResponse>> HTSExercise(OptionEntrustRequest request) => OptionPTrade.HTSExercise(request);
        public Task<Reply<OptionWithdrawResponse>> HTSExerciseWithdraw(OptionWithdrawRequest request) => OptionPTrade.HTSExerciseWithdraw(request);

        private OptionPTradeApi optionPTrade;

        /// <summary>
        /// The OptionPTradeApi whose members send what no function of these pieces does, on this
        /// API's connection and under its node.
        /// </summary>
        private IOptionApi OptionPTrade
        {
            get
            {
                optionPTrade = optionPTrade ?? new OptionPTradeApi(dataHandler);
                optionPTrade.SysNodeId = SysNodeId;
                return optionPTrade;
            }
        }
    }
}
