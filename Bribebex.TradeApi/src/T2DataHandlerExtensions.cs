using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// How a request is sent to the counter.
    /// </summary>
    public enum TransactionDataHandleFlag
    {
        SEND_SYNC
    }

    /// <summary>
    /// Function numbers of the counter services that the trade API calls by name.
    /// </summary>
    public enum ServiceCodesPTrade
    {
        OrderEntrust = 363100,
        OrderWithdrawEntrust = 363101,
        IntentionOfferConfirm = 363102,
        OTCIntentionExtendEntrust = 363103,
        OTCIntentionExtendWithdraw = 363104,
        OTCIntentionContractConfirm = 363105,
        OTCInitialQry = 363110,
        OTCIntentionCodeRateQry = 363111,
        OTCIntentionSysRateQry = 363112,
        IntentionCodeSummaryQry = 363113,
        IntentionEntrustQry = 363115,
        OTCIntentionExtendEntrustQry = 363116,
        IntentionDealQry = 363117,
        IntentionContractQry = 363118,
        OTCIntentionLogin = 363120,
        OTCIntentionLendCodeQry = 363121,
        IntentionConferQry = 363122,
        OTCIntentionBorrowCodeQry = 363123,
        IntentionOfferConfirmQry = 363124,
        IntentionUnconfirmedCodeQry = 363125,
        IntentionActualTermQry = 363126,
        OTCIntentionExtendActualTermQry = 363127,
    }

    public static class T2DataHandlerExtensions
    {
        /// <summary>
        /// Sends one request through UfxFunction and hands back the reply that the handlers
        /// fill; a failure reaches the error handler, not the caller.
        /// </summary>
        public static async Task<Reply<TResponse>> ReRequest<TResponse>(this IT2DataHandler dataHandler, Reply<TResponse> reply, int flag, int functionNo,
            Action<IT2Packer> packerHandler, Action<IT2UnPacker> unPackerHandler, Action<Exception> exceptionHandler)
            where TResponse : IResponse, new()
        {
            await new UfxFunction(dataHandler)
            {
                FunctionNo = functionNo,
                PackerHandler = packerHandler,
                UnPackerHandler = unPackerHandler,
                ExceptionHandler = exceptionHandler
            }.Call();
            return reply;
        }
    }
}
