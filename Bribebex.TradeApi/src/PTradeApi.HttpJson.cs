/*
 * Exposes securities operations (ETF, A/H fund, bank-securities transfer, asset transfer,
 * holdings, new-share subscription, grey-market trading, online voting and free-price entrusts) as
 * asynchronous calls over one JSON request/response channel. Every method here follows the same
 * path. QueryHelper.ParamToAsyncDictionary flattens the request object into parameters, and
 * ToCmdName turns a CmdExperSecu value into the command name. Both go through the shared
 * _connection field's SendAndReceiveJsonAsync, and the awaited HttpResponseData is passed to a
 * Reply<T> constructor whose type argument picks the response model. No method checks its input,
 * catches exceptions or keeps state of its own, so any failure in those calls reaches the caller
 * through the returned task.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi: ISecuApi, ITradeApi
    {

        #region ETF信息
        /// <summary>
        /// ETF可申赎信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFSubcribeQryResponse>> QueryETFSubcribe(ETFSubcribeQryRequest request)
        {
            // The enum value gives the command name and the request gives the parameters. For
            // example, an ETFSubcribeQryRequest becomes a dictionary, is sent under
            // PR_ETFSubcribeQry, and the reply below is read as ETFSubcribeQryResponse.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_ETFSubcribeQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            // The generic argument alone decides which model the raw reply is read into. Changing
            // it without changing the command above would pair one command's reply with another
            // command's model.
            return new Reply<ETFSubcribeQryResponse>(reply);
        }

        /// <summary>
        /// ETF撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuETFWithdrawResponse>> SecuETFWithdraw(SecuETFWithdrawRequest request)
        {
            // This ETF withdrawal has its own command value, separate from the A/H fund and
            // grey-market withdrawals further down. Everything the server receives comes from the
            // request's properties, so they must be filled before the call.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuETFWithdraw.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuETFWithdrawResponse>(reply);
        }
        #endregion

        #region A/H基金
        /// <summary>
        /// A/H基金撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundWithdrawResponse>> AHFundWithdraw(AHFundWithdrawRequest request)
        {
            // A/H fund withdrawal has a dedicated response type. The merge, split and transfer
            // calls below all share EntrustResponse instead.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundWithdraw.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<AHFundWithdrawResponse>(reply);
        }

        /// <summary>
        /// A/H基金合并申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundMerge(AHFundMergeRequest request)
        {
            // Merge, split and transfer each send a different command but return the same
            // EntrustResponse model. The reply type alone does not show which of the three
            // operations produced it.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundMerge.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// A/H基金拆分申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundSplit(AHFundSplitRequest request)
        {
            // Split mirrors AHFundMerge above. The flow is identical, and only the command value
            // and request type differ.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundSplit.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// A/H基金转托管申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundTrans(AHFundTransRequest request)
        {
            // Transfer-of-custody application. As with the other A/H calls, the result is wrapped
            // as EntrustResponse, so code that reads entrust replies works for all three.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundTrans.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// LOF合并拆分数量查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFMergeSplitAmount(LOFMergeSplitAmountQryRequest request)
        {
            // This query sends the LOF command. QueryFundMergeSplitAmount at the end of this
            // region is a separate command with its own request and response models, so the two
            // are not interchangeable.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_LOFMergeSplitAmountQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<LOFMergeSplitAmountQryResponse>(reply);
        }

        /// <summary>
        /// A/H基金委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundEntrustQryResponse>> QueryAHFundEntrust(AHFundEntrustQryRequest request)
        {
            // Reads current A/H fund entrusts. The historical query below uses a different command
            // and a different response model, so results from the two cannot be read through one
            // type.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundEntrustQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<AHFundEntrustQryResponse>(reply);
        }

        /// <summary>
        /// A/H基金历史委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundHisEntrustQryResponse>> QueryAHFundHisEntrust(AHFundHisEntrustQryRequest request)
        {
            // Historical counterpart of QueryAHFundEntrust. The flow is the same, and any date or
            // range limits travel only as request properties.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_AHFundHisEntrustQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<AHFundHisEntrustQryResponse>(reply);
        }

        /// <summary>
        /// 基金合并拆分数量查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundMergeSplitAmount(FundMergeSplitAmountQryRequest request)
        {
            // General fund merge/split amount query. It is paired with its own request and
            // response types, distinct from the LOF variant above.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_FundMergeSplitAmountQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<FundMergeSplitAmountQryResponse>(reply);
        }

        #endregion

        #region 银证转账

        /// <summary>
        /// 开户行查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankInfoQryResponse>> QueryBankInfo(BankInfoQryRequest request)
        {
            // Opening-bank lookup. Like every call here it goes out as one JSON command and
            // returns whatever Reply<T> makes of the response.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_BankInfoQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<BankInfoQryResponse>(reply);
        }

        /// <summary>
        /// 流水号查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SerialNoQryResponse>> QuerySerialNo(SerialNoQryRequest request)
        {
            // Serial number query. The request's properties become the parameters, and nothing is
            // cached, so every call makes a new round trip.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SerialNoQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SerialNoQryResponse>(reply);
        }

        /// <summary>
        /// 银证转账流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankTransferQryResponse>> QueryBankTransfer(BankTransferQryRequest request)
        {
            // Bank-securities transfer record query. It reads records only; the transfer itself is
            // BankSecuTransfer below.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_BankTransferQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<BankTransferQryResponse>(reply);
        }

        /// <summary>
        /// 银证转账
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // BankSecuTransfer and OneKeyTransfer accept the same BankSecuTransferRequest and
            // return the same response type. Only the command value sent decides which operation
            // the server performs.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_BankSecuTransfer.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            // The same Reply<BankSecuTransferResponse> shape is produced by OneKeyTransfer, so one
            // handler can process either result.
            return new Reply<BankSecuTransferResponse>(reply);
        }

        /// <summary>
        /// 一键转账
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankSecuTransferResponse>> OneKeyTransfer(BankSecuTransferRequest request)
        {
            // Sends PR_OneKeyTransfer with a BankSecuTransferRequest. Moving a call from
            // BankSecuTransfer to this method changes the command but not the data shape.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_OneKeyTransfer.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<BankSecuTransferResponse>(reply);
        }

        #endregion

        #region 资产划转
        /// <summary>
        /// 客户资产划转查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request)
        {
            // Client asset-transfer query. It reads information only, and the transfers themselves
            // are the methods that follow.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_ClientCapitalQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<ClientCapitalQryResponse>(reply);
        }

        /// <summary>
        /// 资金划拨
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            // CapitalTransfer and USTExchangeTransfer share CapitalTransferRequest and
            // CapitalTransferResponse. The command value is the only thing that tells the server
            // which one was requested.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_CapitalTransfer.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<CapitalTransferResponse>(reply);
        }

        /// <summary>
        /// 汇率兑换
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalTransferResponse>> USTExchangeTransfer(CapitalTransferRequest request)
        {
            // Exchange-rate conversion goes through PR_USTExchangeTransfer with the same request
            // object type as a fund transfer. Any fields that differ between the two must be set
            // by the caller on that request.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_USTExchangeTransfer.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<CapitalTransferResponse>(reply);
        }

        /// <summary>
        /// 证券划拨
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request)
        {
            // Securities transfer uses its own request and response types, unlike the two capital
            // calls above that share theirs.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuTransfer.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuTransferResponse>(reply);
        }


        #endregion


        #region 持仓查询
        /// <summary>
        /// 股票持仓信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecufastStockQryResponse>> QuerySecufastStock(SecufastStockQryRequest request)
        {
            // Stock holdings query. The command and the response type both carry the Secufast
            // name, and the request is flattened exactly as everywhere else.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecufastStockQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecufastStockQryResponse>(reply);
        }
        #endregion

        #region 新股申购
        /// <summary>
        /// 历史中签信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo(HisLuckyInfoQryRequest request)
        {
            // Historical winning-allotment query for new-share subscriptions. It returns
            // HisLuckyInfoQryResponse, separate from the allotment-number history below.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_HisLuckyInfoQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<HisLuckyInfoQryResponse>(reply);
        }

        /// <summary>
        /// 新股申购可申购股票
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            // Lists stocks open for subscription. Any filtering goes through properties on
            // NewStockQryRequest, because this method adds no parameters of its own.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_NewStockQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<NewStockQryResponse>(reply);
        }

        /// <summary>
        /// 历史配号信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(HisPurchaseMatchQryRequest request)
        {
            // Historical allotment-number query. It pairs with QueryHisLuckyInfo, but it is a
            // separate command and model.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_HisPurchaseMatchQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<HisPurchaseMatchQryResponse>(reply);
        }

        /// <summary>
        /// 新股申购可申购额度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(PurchaseQuotaQryRequest request)
        {
            // Subscription quota query. Its result comes back as PurchaseQuotaQryResponse through
            // the same Reply wrapper.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_PurchaseQuotaQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<PurchaseQuotaQryResponse>(reply);
        }

        #endregion

        #region 暗盘
        /// <summary>
        /// 暗盘可用资金查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtEnableBalanceResponse>> QuerySecuprtEnableBalance(SecuprtEnableBalanceRequest request)
        {
            // Grey-market available-funds query. It is the first of the grey-market calls, which
            // all use PR_Secuprt command values.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtEnableBalance.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuprtEnableBalanceResponse>(reply);
        }
        /// <summary>
        /// 暗盘撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdraw(SecuprtWithdrawRequest request)
        {
            // Grey-market withdrawal has its own command and response type. It does not share the
            // ETF or A/H fund withdrawal commands.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtWithdraw.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuprtWithdrawResponse>(reply);
        }

        /// <summary>
        /// 暗盘委托申报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> SecuprtEntrust(SecuprtEntrustRequest request)
        {
            // SecuprtEntrust and SecuprtEntrustPriceStr take the same SecuprtEntrustRequest and
            // both return EntrustResponse. They differ only in which command is sent.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtEntrust.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// 暗盘当前委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(SecuprtEntrustQryRequest request)
        {
            // Current grey-market entrusts. The deal and historical-entrust queries below each
            // have their own command and model.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtEntrustQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuprtEntrustQryResponse>(reply);
        }

        /// <summary>
        /// 暗盘成交信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(SecuprtDealQryRequest request)
        {
            // Grey-market deal query. It is read through SecuprtDealQryResponse rather than any of
            // the entrust models.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtDealQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuprtDealQryResponse>(reply);
        }

        /// <summary>
        /// 暗盘历史委托信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtHisEntrustQryResponse>> QuerySecuprtHisEntrust(SecuprtHisEntrustQryRequest request)
        {
            // Historical grey-market entrusts. This is a separate command from the current-entrust
            // query, with its own response type.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtHisEntrustQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuprtHisEntrustQryResponse>(reply);
        }
        #endregion

        #region 网络投票
        /// <summary>
        /// 网络投票股东会表决项目
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuVoteInfoResponse>> QueryOnlineVoteInfo(SecuVoteInfoRequest request)
        {
            // The method is named for online vote info, but the command it sends is
            // PR_VoteInfoQry. Tracing it on the server side means searching by that command value,
            // not by the method name.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_VoteInfoQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuVoteInfoResponse>(reply);
        }

        /// <summary>
        /// 股东会名称查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuVoteListResponse>> QuerySecuVoteList(SecuVoteListRequest request)
        {
            // Shareholder-meeting name lookup. It returns SecuVoteListResponse, a different model
            // from the vote items above.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuVoteList.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuVoteListResponse>(reply);
        }
        /// <summary>
        /// 网络投票结果查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuVoteResultResponse>> QueryOnlineVoteResult(SecuVoteResultRequest request)
        {
            // Current vote result query, sent as PR_VoteResultQry and read as
            // SecuVoteResultResponse.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_VoteResultQry.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuVoteResultResponse>(reply);
        }

        /// <summary>
        /// 网络投票历史结果查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuVoteResultResponse>> QueryHisOnlineVoteResult(SecuHisVoteResultRequest request)
        {
            // Takes a historical request type but returns the same SecuVoteResultResponse as
            // QueryOnlineVoteResult. Callers can therefore handle current and historical results
            // with one code path.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuHisVoteResult.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuVoteResultResponse>(reply);
        }

        /// <summary>
        /// 网络投票信息获取
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuEnVoteInfoGetResponse>> QuerySecuEnVoteInfoGet(SecuEnVoteInfoGetRequest request)
        {
            // Online voting information fetch. The request and response types are specific to this
            // command.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuEnVoteInfoGet.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<SecuEnVoteInfoGetResponse>(reply);
        }



        #endregion

        #region 价格自选输入
        /// <summary>
        /// 暗盘价格自选输入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> SecuprtEntrustPriceStr(SecuprtEntrustRequest request)
        {
            // Same request type as SecuprtEntrust but sends PR_SecuprtEntrustPriceStr. Switching
            // between the two methods changes only the command.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuprtEntrustPriceStr.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// 股票价格自选输入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> SecuEntrustPriceStr(EntrustRequest request)
        {
            // Stock entrust variant that takes the general EntrustRequest and returns
            // EntrustResponse. Any price-entry handling is left to the request's own contents and
            // the server, since nothing here touches the price.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_SecuEntrustPriceStr.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            return new Reply<EntrustResponse>(reply);
        }

        /// <summary>
        /// 融资融券价格自选输入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginEntrustPriceStr(MarginEntrustRequest request)
        {
            // Margin-trading variant built on MarginEntrustRequest. Like the other two price-entry
            // calls, it returns EntrustResponse, so one result handler covers all three.
            HttpResponseData reply = await _connection.SendAndReceiveJsonAsync(CmdExperSecu.PR_MarginEntrustPriceStr.ToCmdName(),
                QueryHelper.ParamToAsyncDictionary(request));
            // The Reply is built as soon as the awaited send returns. Any exception from
            // SendAndReceiveJsonAsync skips this line and faults the returned task instead.
            return new Reply<EntrustResponse>(reply);
        }

        #endregion

    }

}
