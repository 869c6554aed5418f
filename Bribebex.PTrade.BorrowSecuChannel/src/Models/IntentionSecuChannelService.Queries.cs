/*
 * Wraps each call of the lending channel's IIntentionApi in a small method that builds a request
 * from the current User, fills in any account or token fields, awaits Api and hands its Reply back
 * unchanged. None of these methods check errors or touch the service's lists; the refresh methods
 * in the other part of the class do that and decide what to keep. All of them need Api to have
 * been set by Init first. The requests that carry a token read UserToken, which in IPTS mode holds
 * the value Login stored from IntentionLogin.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    /// <summary>
    /// 借券通道服务
    /// </summary>
    public partial class IntentionSecuChannelService
    {
        /// <summary>
        /// 查标的集中度统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionTargetSummaryQryResponse>> QueryIntentionTargetSummary()
        {
            // Summary queries are built from User alone, with no stock account or token set here.
            IntentionTargetSummaryQryRequest req = new IntentionTargetSummaryQryRequest(User);
            Reply<IntentionTargetSummaryQryResponse> resp = await Api.IntentionTargetSummaryQry(req);
            return resp;
        }

        /// <summary>
        /// 查证券集中度统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionCodeSummaryQryResponse>> QueryIntentionCodeSummary()
        {
            IntentionCodeSummaryQryRequest req = new IntentionCodeSummaryQryRequest(User);
            // RefreshIntentionCodeSummaryInfos calls this only after the target summary refresh
            // has succeeded, and then groups those rows under each code returned here.
            Reply<IntentionCodeSummaryQryResponse> resp = await Api.OnIntentionCodeSummaryQryRequest(req);
            return resp;
        }

        /// <summary>
        /// 查委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionEntrustQryResponse>> QueryIntentionEntrust(string stockAccount)
        {
            IntentionEntrustQryRequest req = new IntentionEntrustQryRequest(User);
            // The account comes from the caller, which asks GetStockAccount once per exchange
            // type. The token is UserToken, so in IPTS mode it is the one saved by Login.
            req.StockAccount = stockAccount;
            req.UserToken = UserToken;
            Reply<IntentionEntrustQryResponse> resp = await Api.QueryIntentionEntrust(req);
            return resp;
        }

        /// <summary>
        /// 撤单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<IntentionWithdrawResponse>> Withdraw(string stockAccount, string orderId)
        {
            // Public and without the LogText guard the refresh methods use, so Api must already
            // have been set by Init.
            IntentionWithdrawRequest req = new IntentionWithdrawRequest(User);
            req.StockAccount = stockAccount;
            req.OrderId = orderId;
            // The same id is sent as both OrderId and OriginalOrderId.
            req.OriginalOrderId = orderId;
            req.UserToken = UserToken;
            Reply<IntentionWithdrawResponse> resp = await Api.IntentionWithdraw(req);
            return resp;
        }

        /// <summary>
        /// 查延期委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionExtendEntrustQryResponse>> QueryIntentionExtendEntrust(string stockAccount)
        {
            IntentionExtendEntrustQryRequest req = new IntentionExtendEntrustQryRequest(User);
            // Unlike the entrust, deal and contract requests, this one sets only the stock account
            // and no UserToken.
            req.StockAccount = stockAccount;
            Reply<IntentionExtendEntrustQryResponse> resp = await Api.IntentionExtendEntrustQry(req);
            return resp;
        }

        /// <summary>
        /// 查成交
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionDealQryResponse>> QueryIntentionDeal(string stockAccount)
        {
            IntentionDealQryRequest req = new IntentionDealQryRequest(User);
            req.StockAccount = stockAccount;
            req.UserToken = UserToken;
            Reply<IntentionDealQryResponse> resp = await Api.IntentionDealQry(req);
            return resp;
        }

        /// <summary>
        /// 查合约
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionContractQryResponse>> QueryIntentionContract(string stockAccount)
        {
            IntentionContractQryRequest req = new IntentionContractQryRequest(User);
            req.StockAccount = stockAccount;
            req.UserToken = UserToken;
            // The reply goes back as is; the caller merges the rows from each account it queries
            // into one list.
            Reply<IntentionContractQryResponse> resp = await Api.ContractQueryAsync(req);
            return resp;
        }


        /// <summary>
        /// 查询证券信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionCodeInfoGetResponse>> GetIntentionCodeInfo()
        {
            // Reference data: on success the caller copies Result into a new List and does not
            // touch a bindable collection.
            IntentionCodeInfoGetRequest req = new IntentionCodeInfoGetRequest(User);
            Reply<IntentionCodeInfoGetResponse> resp = await Api.IntentionCodeInfoGetAsync(req);
            return resp;
        }

        /// <summary>
        /// 查询证券费率信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionCodeRateGetResponse>> GetIntentionCodeRate()
        {
            IntentionCodeRateGetRequest req = new IntentionCodeRateGetRequest(User);
            Reply<IntentionCodeRateGetResponse> resp = await Api.OnIntentionCodeRateGetRequest(req);
            return resp;
        }

        /// <summary>
        /// 查汇率信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionExchangeRateGetResponse>> GetIntentionExchangeRate()
        {
            IntentionExchangeRateGetRequest req = new IntentionExchangeRateGetRequest(User);
            Reply<IntentionExchangeRateGetResponse> resp = await Api.OnIntentionExchangeRateGetRequest(req);
            return resp;
        }


        /// <summary>
        /// 通道登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionLoginResponse>> IntentionLogin()
        {
            // Sent with the User only, because the token it returns is what later IPTS requests
            // carry; Login stores it in LoginUserToken.
            IntentionLoginRequest req = new IntentionLoginRequest(User);
            Reply<IntentionLoginResponse> resp = await Api.IntentionLogin(req);
            return resp;
        }


        /// <summary>
        /// 查可出借证券信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<IntentionLendCodeQryResponse>> QueryIntentionLendCode()
        {
            IntentionLendCodeQryRequest req = new IntentionLendCodeQryRequest(User);
            // The lend-code query carries the token but no stock account.
            req.UserToken = UserToken;
            Reply<IntentionLendCodeQryResponse> resp = await Api.LendCodeQueryAsync(req);
            return resp;
        }
    }
}
