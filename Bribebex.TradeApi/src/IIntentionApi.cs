/*
 * Declares the intention-trading contract on top of ITradeApi. Every member returns a Task of
 * Reply around a response type that pairs with its request type. The members form two groups. The
 * first covers entrust and withdraw, offer, extension and contract confirmation, code, rate and
 * exchange-rate lookups, summaries, entrust, deal and contract queries, login, and lend, borrow,
 * confer and term queries. The second repeats a subset of these with identical request and
 * response types, so one request object can go to either form.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public interface IIntentionApi:ITradeApi
    {
        /// <summary>
        /// IntentionEntrust and IntentionWithdraw have no counterpart in the second group below.
        /// </summary>
        Task<Reply<IntentionEntrustResponse>> IntentionEntrust(IntentionEntrustRequest request);
        Task<Reply<IntentionWithdrawResponse>> IntentionWithdraw(IntentionWithdrawRequest request);
        Task<Reply<IntentionOfferConfirmResponse>> IntentionOfferConfirm(IntentionOfferConfirmRequest request);
        /// <summary>
        /// The extend pair and IntentionContractConfirmEntrust reappear below under other names,
        /// taking the same request types.
        /// </summary>
        Task<Reply<IntentionExtendEntrustResponse>> IntentionExtendEntrust(IntentionExtendEntrustRequest request);
        Task<Reply<IntentionExtendWithdrawResponse>> IntentionExtendWithdraw(IntentionExtendWithdrawRequest request);
        Task<Reply<IntentionContractConfirmResponse>> IntentionContractConfirmEntrust(IntentionContractConfirmRequest request);
        /// <summary>
        /// Here lookups use a Get prefix and listings a Query prefix. Their counterparts below are
        /// named differently, so match them by request type rather than by name.
        /// </summary>
        Task<Reply<IntentionCodeInfoGetResponse>> GetIntentionCodeInfo(IntentionCodeInfoGetRequest request);
        Task<Reply<IntentionCodeRateGetResponse>> GetIntentionCodeRate(IntentionCodeRateGetRequest request);
        Task<Reply<IntentionExchangeRateGetResponse>> GetIntentionExchangeRate(IntentionExchangeRateGetRequest request);
        Task<Reply<IntentionCodeSummaryQryResponse>> QueryIntentionCodeSummary(IntentionCodeSummaryQryRequest request);
        Task<Reply<IntentionTargetSummaryQryResponse>> QueryIntentionTargetSummary(IntentionTargetSummaryQryRequest request);
        Task<Reply<IntentionEntrustQryResponse>> QueryIntentionEntrust(IntentionEntrustQryRequest request);
        Task<Reply<IntentionExtendEntrustQryResponse>> QueryIntentionExtendEntrust(IntentionExtendEntrustQryRequest request);
        Task<Reply<IntentionDealQryResponse>> QueryIntentionDeal(IntentionDealQryRequest request);
        Task<Reply<IntentionContractQryResponse>> QueryIntentionContract(IntentionContractQryRequest request);
        /// <summary>
        /// IntentionLogin sits among the queries but has no counterpart in the second group.
        /// </summary>
        Task<Reply<IntentionLoginResponse>> IntentionLogin(IntentionLoginRequest request);
        Task<Reply<IntentionLendCodeQryResponse>> QueryIntentionLendCode(IntentionLendCodeQryRequest request);
        Task<Reply<IntentionBorrowCodeQryResponse>> QueryIntentionBorrowCode(IntentionBorrowCodeQryRequest request);
        Task<Reply<IntentionConferQryResponse>> QueryIntentionConfer(IntentionConferQryRequest request);
        Task<Reply<IntentionOfferConfirmQryResponse>> QueryIntentionOfferConfirm(IntentionOfferConfirmQryRequest request);
        Task<Reply<IntentionUnconfirmedCodeQryResponse>> QueryIntentionUnconfirmedCode(IntentionUnconfirmedCodeQryRequest request);
        Task<Reply<IntentionActualTermQryResponse>> QueryIntentionActualTerm(IntentionActualTermQryRequest request); 
        Task<Reply<IntentionExtendActualTermQryResponse>> QueryIntentionExtendActualTerm(IntentionExtendActualTermQryRequest request); 

        /// <summary>
        /// The same calls in the form that sends the fields the channel's screens set and reads
        /// the rows they show.
        /// </summary>
        Task<Reply<IntentionOfferConfirmResponse>> IntentionOfferConfirmAsync(IntentionOfferConfirmRequest request);
        Task<Reply<IntentionExtendEntrustResponse>> IntentionExtendEntrustAsync(IntentionExtendEntrustRequest request);
        Task<Reply<IntentionExtendWithdrawResponse>> IntentionExtendWithdrawAsync(IntentionExtendWithdrawRequest request);
        Task<Reply<IntentionContractConfirmResponse>> IntentionContractConfirmAsync(IntentionContractConfirmRequest request);
        Task<Reply<IntentionCodeInfoGetResponse>> IntentionCodeInfoGetAsync(IntentionCodeInfoGetRequest request);
        /// <summary>
        /// Despite the On prefix and Request suffix, these three are ordinary Task-returning
        /// request methods, not event handlers. They mirror GetIntentionCodeRate,
        /// GetIntentionExchangeRate and QueryIntentionCodeSummary.
        /// </summary>
        Task<Reply<IntentionCodeRateGetResponse>> OnIntentionCodeRateGetRequest(IntentionCodeRateGetRequest request);
        Task<Reply<IntentionExchangeRateGetResponse>> OnIntentionExchangeRateGetRequest(IntentionExchangeRateGetRequest request);
        Task<Reply<IntentionCodeSummaryQryResponse>> OnIntentionCodeSummaryQryRequest(IntentionCodeSummaryQryRequest request);
        /// <summary>
        /// These Qry-suffixed names mirror QueryIntentionTargetSummary, QueryIntentionExtendEntrust
        /// and QueryIntentionDeal.
        /// </summary>
        Task<Reply<IntentionTargetSummaryQryResponse>> IntentionTargetSummaryQry(IntentionTargetSummaryQryRequest request);
        Task<Reply<IntentionExtendEntrustQryResponse>> IntentionExtendEntrustQry(IntentionExtendEntrustQryRequest request);
        Task<Reply<IntentionDealQryResponse>> IntentionDealQry(IntentionDealQryRequest request);
        /// <summary>
        /// These two drop the Intention word but take the same requests as QueryIntentionContract
        /// and QueryIntentionLendCode.
        /// </summary>
        Task<Reply<IntentionContractQryResponse>> ContractQueryAsync(IntentionContractQryRequest request);
        Task<Reply<IntentionLendCodeQryResponse>> LendCodeQueryAsync(IntentionLendCodeQryRequest request);
    }
}
