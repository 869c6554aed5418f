using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        // The interface members whose calls this API makes under other names in its pieces.
        public Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request) => Send(request);
        public Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request) => Send(request);
        public Task<Reply<AHFundHisEntrustQryResponse>> QueryAHFundHisEntrust(AHFundHisEntrustQryRequest request) => AHFundHisEntrustQryAsync(request);
        public Task<Reply<BankInfoQryResponse>> QueryBankInfo(BankInfoQryRequest request) => BankInfoQryAsync(request);
        public Task<Reply<BankTransferQryResponse>> QueryBankTransfer(BankTransferQryRequest request) => Send(request);
        public Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request) => Send(request);
        public Task<Reply<CreditAssetQryResponse>> QueryCreditAsset(CreditAssetQryRequest request) => CreditAssetQry(request);
        public Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundMergeSplitAmount(FundMergeSplitAmountQryRequest request) => FundMergeSplitAmountQryAsync(request);
        public Task<Reply<DealQryResponse>> QueryHKDeal(DealQryRequest request) => DealQryRequestAsync(request);
        public Task<Reply<HKHisEntrustQryResponse>> QueryHKHisEntrust(HKHisEntrustQryRequest request) => TradeHisEntrustQry(request);
        public Task<Reply<PositionQryResponse>> QueryHKPosition(PositionQryRequest request) => PositionQryRequestAsync(request);
        public Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request) => NormalEntrust(request);
        public Task<Reply<BondImpawnQryResponse>> QueryBondImpawn(BondImpawnQryRequest request) => CbondImpawnPrice(request);
        public Task<Reply<HKPriceQryResponse>> QueryHKPrice(HKPriceQryRequest request) => HKPriceQryRequestAsync(request);
        public Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo(HisLuckyInfoQryRequest request) => QueryHisLuckyList(request);
        public Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(HisPurchaseMatchQryRequest request) => QueryHisPurchaseList(request);
        public Task<Reply<MarginCompactQryResponse>> QueryMarginCompact(MarginCompactQryRequest request) => MarginCompactQry(request);
        public Task<Reply<MarginCompactFlowQryResponse>> QueryMarginCompactFlow(MarginCompactFlowQryRequest request) => MarginCompactFlowQryAsync(request);
        public Task<Reply<MarginDealQryResponse>> QueryMarginDeal(MarginDealQryRequest request) => MarginDealQryAsync(request);
        public Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request) => MarginEntransAmountQry(request);
        public Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest request) => MarginEntrustQryAsync(request);
        public Task<Reply<PositionQryResponse>> QueryMarginPosition(PositionQryRequest request) => PositionQryAsync(request);
        public Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuota(PurchaseQuotaQryRequest request) => PurchaseQuotaQry(request);
        public Task<Reply<MarginTargetStockInfoQryResponse>> QueryMarginTargetStockInfo(MarginTargetStockInfoQryRequest request) => MarginTargetStockInfoQry(request);
        public Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(PurchaseQuotaQryRequest request) => QueryPurchaseAmount(request);
        public Task<Reply<EnableBuyQryResponse>> QuerySecuMaxBuy(SecuMaxBuyQryRequest request) => MaxBuyQryResponse(request);
        public Task<Reply<SecuprtEnableBalanceResponse>> QuerySecuprtEnableBalance(SecuprtEnableBalanceRequest request) => UfxGetSecuprtEnableBalanceAsync(request);
        public Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(SecuprtEntrustQryRequest request) => UfxQueryEntrustFunction(request);
        public Task<Reply<SerialNoQryResponse>> QuerySerialNo(SerialNoQryRequest request) => SerialNoQryAsync(request);
        public Task<Reply<InputConfirmResponse>> SecuCodeEnter(SecuCodeEnterRequest request) => InputConfirm(request);
        public Task<Reply<EntrustResponse>> SecuprtEntrust(SecuprtEntrustRequest request) => UfxSecuprtEntrustReplyAsync(request);
        public Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdraw(SecuprtWithdrawRequest request) => UfxSecuprtWithdrawReplyAsync(request);

        private PTradeApi ptrade;

        /// <summary>
        /// The PTradeApi whose members send what no UFT function of these pieces does, under this
        /// API's node, stock accounts and client name.
        /// </summary>
        private ISecuApi PTrade
        {
            get
            {
                ptrade = ptrade ?? new PTradeApi { KeyedByNumber = true };
                ptrade.SysNodeId = SysNodeId;
                ptrade.StockAccountInfos = StockAccountInfos;
                ptrade.ClientName = ClientName;
                return ptrade;
            }
        }

        /// <summary>
        /// Sends a UFT function without waiting for it and answers under the request id through
        /// UfxCallback, as PTradeApi's request-numbered calls are answered: the request is kept for
        /// the fields its answer lacks, and the answer or the refusal is handed on under the
        /// function number of PTradeApi's call for the same job (answerNo), the number that the
        /// users' and the screens' handlers know.
        /// </summary>
        private static int SendAsync(int functionNo, Action<IT2Packer> packer, int answerNo, int requestId)
        {
            new UfxFunction
            {
                FunctionNo = functionNo,
                PackerHandler = packer,
                ESBHandler = message => UfxCallback.Requests.TryAdd(requestId, message.MsgBody),
                UnPackerHandler = unpacker =>
                {
                    // As the callback queue of UfxFunction does, a handler's fault is logged and
                    // does not come back as a second answer.
                    try
                    {
                        UfxCallback.HandleReply(unpacker.PackerBuffer, answerNo, requestId);
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex, $"回调函数处理{requestId}-{answerNo}异常");
                    }
                },
                ExceptionHandler = ex => UfxCallback.HandleErrorResponse(ex is UfxException ufx ? ufx.ExceptionCode : ex is T2CommunicationException t2 ? t2.ErrorNo : Reply.S_ERROR, ex.Message, answerNo, requestId)
            }.Call();
            return requestId;
        }

        // The request-numbered calls: each sends the UFT function of these pieces that does its job
        // and answers under the request id, as PTradeApi's same call is answered (SendAsync).
        public int EntrustAsync(EntrustRequest request, int requestId) => SendAsync(333002, packer => PackEntrust(packer, request), 362200, requestId);
        public int WithdrawAsync(WithdrawRequest request, int requestId) => SendAsync(333017, packer => PackWithdraw(packer, request), 362201, requestId);
        public int MarginEntrustAsync(MarginEntrustRequest request, int requestId) => SendAsync(335002, packer => PackNormalEntrust(packer, request), 362300, requestId);
        public int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId) => SendAsync(335004, packer => PackMarginWithdraw(packer, request), 362301, requestId);
        public int HKEntrustAsync(EntrustRequest request, int requestId) => SendAsync(332712, packer => PackHKEntrust(packer, request), 362211, requestId);
        public int HKWithdrawAsync(WithdrawRequest request, int requestId) => SendAsync(332713, packer => PackHKWithdraw(packer, request), 362212, requestId);
        public int ETFApplyAsync(ETFApplyRequest request, int requestId) => SendAsync(332630, packer => PackETFApply(packer, request), 362202, requestId);
        public int ETFRedeemAsync(ETFRedeemRequest request, int requestId) => SendAsync(332631, packer => PackETFRedeem(packer, request), 362203, requestId);

        // What no UFT function of these pieces does is sent as PTradeApi's member of the same name
        // sends it: its function number and fields, through UfxFunction on the same T2 connection.
        public int ThirdBoardEntrustAsync(EntrustRequest request, int requestId) => PTrade.ThirdBoardEntrustAsync(request, requestId);
        public int MarginAssureCommitAsync(MarginAssureCommitRequest request, int requestId) => PTrade.MarginAssureCommitAsync(request, requestId);
        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request) => PTrade.Challenge(request);
        public Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(QuerySchemeInfoRequest request) => PTrade.QuerySchemeInfos(request);
        public Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrusts(QueryAlgoEntrustRequest request) => PTrade.QueryAlgoEntrusts(request);
        public Task<Reply<QueryAlgoDealResponse>> QueryAlgoDeals(QueryAlgoDealRequest request) => PTrade.QueryAlgoDeals(request);
        public Task<Reply<RefEntrustQryResponse>> QueryRefEntrust(RefEntrustQryRequest request) => PTrade.QueryRefEntrust(request);
        public Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfos(QuerySchemeInsInfoRequest request) => PTrade.QuerySchemeInsInfos(request);
        public Task<Reply<AlgoEntrustWithdrawResponse>> AlgoEntrustWithdraw(AlgoEntrustWithdrawRequest request) => PTrade.AlgoEntrustWithdraw(request);
        public Task<Reply<IncomeEnableBuyResponse>> IncomeEnableBuyAsync(IncomeEnableBuyRequest request) => PTrade.IncomeEnableBuyAsync(request);
        public Task<Reply<ClientRightAddResponse>> AddClientRight(ClientRightAddRequest request) => PTrade.AddClientRight(request);
        public Task<Reply<MajorShareholderAddResponse>> AddMajorShareholder(MajorShareholderAddRequest request) => PTrade.AddMajorShareholder(request);
        public Task<Reply<AlgoBusIpAddressQryResponse>> AlgoBusIpAddressQry(AlgoBusIpAddressQryRequest request) => PTrade.AlgoBusIpAddressQry(request);
        public Task<Reply<AssetSecuBondTradeEntrustHqQryResponse>> AssetSecuBondTradeEntrustHqQry(AssetSecuBondTradeEntrustHqQryRequest request) => PTrade.AssetSecuBondTradeEntrustHqQry(request);
        public Task<Reply<BizSecuHeartbeatResponse>> BizSecuHeartbeat(BizSecuHeartbeatRequest request) => PTrade.BizSecuHeartbeat(request);
        public Task<Reply<BondBidAnsEntrustResponse>> BondBidAnsEntrust(BondBidAnsEntrustRequest request) => PTrade.BondBidAnsEntrust(request);
        public Task<Reply<BondBidAskEntrustResponse>> BondBidAskEntrust(BondBidAskEntrustRequest request) => PTrade.BondBidAskEntrust(request);
        public Task<Reply<BondBidBookInfoQryResponse>> BondBidBookInfoQry(BondBidBookInfoQryRequest request) => PTrade.BondBidBookInfoQry(request);
        public Task<Reply<BondBidCbpPriceQryResponse>> BondBidCbpPriceHqQry(BondBidCbpPriceQryRequest request) => PTrade.BondBidCbpPriceHqQry(request);
        public Task<Reply<BondClickRspEntrustResponse>> BondClickComfirmEntrust(BondClickRspEntrustRequest request) => PTrade.BondClickComfirmEntrust(request);
        public Task<Reply<BondClickEntrustResponse>> BondClickEntrust(BondClickEntrustRequest request) => PTrade.BondClickEntrust(request);
        public Task<Reply<BondConsultComfirmEntrustResponse>> BondConsultComfirmEntrust(BondConsultComfirmEntrustRequest request) => PTrade.BondConsultComfirmEntrust(request);
        public Task<Reply<BondConsultEntrustResponse>> BondConsultEntrust(BondConsultEntrustRequest request) => PTrade.BondConsultEntrust(request);
        public Task<Reply<BondInquiryEntrustResponse>> BondInquiryEntrust(BondInquiryEntrustRequest request) => PTrade.BondInquiryEntrust(request);
        public Task<Reply<BondInquiryQuoteEntrustResponse>> BondInquiryQuoteEntrust(BondInquiryQuoteEntrustRequest request) => PTrade.BondInquiryQuoteEntrust(request);
        public Task<Reply<BondInquiryQuoteQrespEntrustResponse>> BondInquiryQuoteQrespEntrust(BondInquiryQuoteQrespEntrustRequest request) => PTrade.BondInquiryQuoteQrespEntrust(request);
        public Task<Reply<BondTradeBtTransInfoQryResponse>> BondTradeBtTransInfoQry(BondTradeBtTransInfoQryRequest request) => PTrade.BondTradeBtTransInfoQry(request);
        public Task<Reply<BondTradeEntrustQryResponse>> BondTradeEntrustQry(BondTradeEntrustQryRequest request) => PTrade.BondTradeEntrustQry(request);
        public Task<Reply<BondTradeWithdrawEnterResponse>> BondTradeWithdrawEnter(BondTradeWithdrawEnterRequest request) => PTrade.BondTradeWithdrawEnter(request);
        public Task<Reply<DayTradeStrategyRiskSetResponse>> DayTradeStrategyRiskSet(DayTradeStrategyRiskSetRequest request) => PTrade.DayTradeStrategyRiskSet(request);
        public Task<Reply<MajorShareholderDeleteResponse>> DeleteMajorShareholder(MajorShareholderDeleteRequest request) => PTrade.DeleteMajorShareholder(request);
        public Task<Reply<ExtuserBondInvestorInfoQryResponse>> ExtuserBondInvestorInfoQry(ExtuserBondInvestorInfoQryRequest request) => PTrade.ExtuserBondInvestorInfoQry(request);
        public Task<Reply<ExtuserBondTraderQryResponse>> ExtuserBondTraderQry(ExtuserBondTraderQryRequest request) => PTrade.ExtuserBondTraderQry(request);
        public Task<Reply<RiskAgreementFileGetResponse>> FundAgreementFileGet(RiskAgreementFileGetRequest request) => PTrade.FundAgreementFileGet(request);
        public Task<Reply<HeartBeatResponse>> HeartBeat(HeartBeatRequest request) => PTrade.HeartBeat(request);
        public Task<Reply<AppropriateSecutradeJourResponse>> JourAppropriateSecutrade(AppropriateSecutradeJourRequest request) => PTrade.JourAppropriateSecutrade(request);
        public Task<Reply<LogoutResponse>> Logout(LogoutRequest request) => PTrade.Logout(request);
        public Task<Reply<MarginCollateralFrozeResponse>> MarginCollateralFroze(MarginCollateralFrozeRequest request) => PTrade.MarginCollateralFroze(request);
        public Task<Reply<MarginCollateralUnfrozeResponse>> MarginCollateralUnfroze(MarginCollateralUnfrozeRequest request) => PTrade.MarginCollateralUnfroze(request);
        public Task<Reply<MarginCompactApplyResponse>> MarginCompactApply(MarginCompactApplyRequest request) => PTrade.MarginCompactApply(request);
        public Task<Reply<EntrustResponse>> MarginEntrustPriceStr(MarginEntrustRequest request) => PTrade.MarginEntrustPriceStr(request);
        public Task<Reply<MarginQuoteAdjustResponse>> MarginQuoteAdjust(MarginQuoteAdjustRequest request) => PTrade.MarginQuoteAdjust(request);
        public Task<Reply<MarginQuoteAdjustWithdrawResponse>> MarginQuoteAdjustWithdraw(MarginQuoteAdjustWithdrawRequest request) => PTrade.MarginQuoteAdjustWithdraw(request);
        public Task<Reply<EntrustResponse>> NightEntrust(EntrustRequest request) => PTrade.NightEntrust(request);
        public Task<Reply<NightEntrustDeleteResponse>> NightEntrustDelete(NightEntrustDeleteRequest request) => PTrade.NightEntrustDelete(request);
        public Task<Reply<BankSecuTransferResponse>> OneKeyTransfer(BankSecuTransferRequest request) => PTrade.OneKeyTransfer(request);
        public Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(ExteilgOfAgreementQryRequest request) => PTrade.QryExteilgOfAgreement(request);
        public Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(ExteilgOfAgreementModelQryRequest request) => PTrade.QryExteilgOfAgreementModel(request);
        public Task<Reply<AcquireMenuResponse>> QueryAcquireMenu(AcquireMenuRequest request) => PTrade.QueryAcquireMenu(request);
        public Task<Reply<AgreementInfoQryResponse>> QueryAgreementInfo(AgreementInfoQryRequest request) => PTrade.QueryAgreementInfo(request);
        public Task<Reply<AgreementSignRecordQryResponse>> QueryAgreementSignRecord(AgreementSignRecordQryRequest request) => PTrade.QueryAgreementSignRecord(request);
        public Task<Reply<AmAssetQryResponse>> QueryAmAsset(AmAssetQryRequest request) => PTrade.QueryAmAsset(request);
        public Task<Reply<AppropriateEnjoyQryResponse>> QueryAppropriateEnjoy(AppropriateEnjoyQryRequest request) => PTrade.QueryAppropriateEnjoy(request);
        public Task<Reply<CreditAssetQryResponse>> QueryCALVORIACreditAsset(CreditAssetQryRequest request) => PTrade.QueryCALVORIACreditAsset(request);
        public Task<Reply<CreditAssetQryResponse>> QueryCYLENOCreditAsset(CreditAssetQryRequest request) => PTrade.QueryCYLENOCreditAsset(request);
        public Task<Reply<CashFlowQryResponse>> QueryCashFlow(CashFlowQryRequest request) => PTrade.QueryCashFlow(request);
        public Task<Reply<ClientRightQryResponse>> QueryClientRight(ClientRightQryRequest request) => PTrade.QueryClientRight(request);
        public Task<Reply<CrdtAssureEnableResponse>> QueryCrdtAssureEnable(CrdtAssureEnableRequest request) => PTrade.QueryCrdtAssureEnable(request);
        public Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncome(DayTradeStrategyFloatIncomeQryRequest request) => PTrade.QueryDayTradeStrategyFloatIncome(request);
        public Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryDayTradeStrategyHisFloatIncome(DayTradeStrategyHisFloatIncomeQryRequest request) => PTrade.QueryDayTradeStrategyHisFloatIncome(request);
        public Task<Reply<DayTradeStrategyRiskInfoQryResponse>> QueryDayTradeStrategyRiskInfo(DayTradeStrategyRiskInfoQryRequest request) => PTrade.QueryDayTradeStrategyRiskInfo(request);
        public Task<Reply<DictQryResponse>> QueryDict(DictQryRequest request) => PTrade.QueryDict(request);
        public Task<Reply<DealQryResponse>> QueryETFComponentCodeDeal(DealQryRequest request) => PTrade.QueryETFComponentCodeDeal(request);
        public Task<Reply<EligAnswerQryResponse>> QueryEligAnswer(EligAnswerQryRequest request) => PTrade.QueryEligAnswer(request);
        public Task<Reply<EligQuestionQryResponse>> QueryEligQuestion(EligQuestionQryRequest request) => PTrade.QueryEligQuestion(request);
        public Task<Reply<ExchangeDateQryResponse>> QueryExchangeDate(ExchangeDateQryRequest request) => PTrade.QueryExchangeDate(request);
        public Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request) => PTrade.QueryExteilgAgreement(request);
        public Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request) => PTrade.QueryExteilgTemplate(request);
        public Task<Reply<ExtsecuLimitStockQryResponse>> QueryExtsecuLimitStock(ExtsecuLimitStockQryRequest request) => PTrade.QueryExtsecuLimitStock(request);
        public Task<Reply<CapitalQryResponse>> QueryHKCapital(CapitalQryRequest request) => PTrade.QueryHKCapital(request);
        public Task<Reply<SecuVoteResultResponse>> QueryHisOnlineVoteResult(SecuHisVoteResultRequest request) => PTrade.QueryHisOnlineVoteResult(request);
        public Task<Reply<RiskTriggerInfoQryResponse>> QueryHisRiskTriggerInfo(RiskTriggerInfoQryRequest request) => PTrade.QueryHisRiskTriggerInfo(request);
        public Task<Reply<LimitInfoQryResponse>> QueryLimitInfo(LimitInfoQryRequest request) => PTrade.QueryLimitInfo(request);
        public Task<Reply<LimitShareHolderQuoteQryResponse>> QueryLimitShareHolderQuote(LimitShareHolderQuoteQryRequest request) => PTrade.QueryLimitShareHolderQuote(request);
        public Task<Reply<MajorShareholderQryResponse>> QueryMajorShareholder(MajorShareholderQryRequest request) => PTrade.QueryMajorShareholder(request);
        public Task<Reply<CapitalQryResponse>> QueryMarginCapital(CapitalQryRequest request) => PTrade.QueryMarginCapital(request);
        public Task<Reply<MarginClientRateResponse>> QueryMarginClientRate(MarginClientRateRequest request) => PTrade.QueryMarginClientRate(request);
        public Task<Reply<MarginCompactApplyQryResponse>> QueryMarginCompactApply(MarginCompactApplyQryRequest request) => PTrade.QueryMarginCompactApply(request);
        public Task<Reply<MarginCompactRuleQryResponse>> QueryMarginCompactRule(MarginCompactRuleQryRequest request) => PTrade.QueryMarginCompactRule(request);
        public Task<Reply<MarginDebtsChangeQryResponse>> QueryMarginDebtsChange(MarginDebtsChangeQryRequest request) => PTrade.QueryMarginDebtsChange(request);
        public Task<Reply<CapitalQryResponse>> QueryMarginEnFinCapital(CapitalQryRequest request) => PTrade.QueryMarginEnFinCapital(request);
        public Task<Reply<MarginEnSloSecuResponse>> QueryMarginEnSloSecu(MarginEnSloSecuRequest request) => PTrade.QueryMarginEnSloSecu(request);
        public Task<Reply<MarginDebtsChangeHisQryResponse>> QueryMarginHisDebtsChange(MarginDebtsChangeHisQryRequest request) => PTrade.QueryMarginHisDebtsChange(request);
        public Task<Reply<MarginHisEntrustQryResponse>> QueryMarginHisEntrust(MarginHisEntrustQryRequest request) => PTrade.QueryMarginHisEntrust(request);
        public Task<Reply<MarginQuoteAdjustQryResponse>> QueryMarginQuoteAdjust(MarginQuoteAdjustQryRequest request) => PTrade.QueryMarginQuoteAdjust(request);
        public Task<Reply<MarglorneVexInfoQryResponse>> QueryMarglorneVexInfo(MarglorneVexInfoQryRequest request) => PTrade.QueryMarglorneVexInfo(request);
        public Task<Reply<NightEntrustQryResponse>> QueryNightEntrust(NightEntrustQyrRequest request) => PTrade.QueryNightEntrust(request);
        public Task<Reply<OFCodeTableQryResponse>> QueryOFCodeTable(OFCodeTableQryRequest request) => PTrade.QueryOFCodeTable(request);
        public Task<Reply<SecuVoteInfoResponse>> QueryOnlineVoteInfo(SecuVoteInfoRequest request) => PTrade.QueryOnlineVoteInfo(request);
        public Task<Reply<SecuVoteResultResponse>> QueryOnlineVoteResult(SecuVoteResultRequest request) => PTrade.QueryOnlineVoteResult(request);
        public Task<Reply<QueryParttionIdResponse>> QueryParttionId(QueryParttionIdRequest request) => PTrade.QueryParttionId(request);
        public Task<Reply<RiskMonitorStockQryResponse>> QueryRiskMonitorStock(RiskMonitorStockQryRequest request) => PTrade.QueryRiskMonitorStock(request);
        public Task<Reply<RiskSettingQryResponse>> QueryRiskSetting(RiskSettingQryRequest request) => PTrade.QueryRiskSetting(request);
        public Task<Reply<RiskTriggerInfoQryResponse>> QueryRiskTriggerInfo(RiskTriggerInfoQryRequest request) => PTrade.QueryRiskTriggerInfo(request);
        public Task<Reply<SHReductionQryResponse>> QuerySHReduction(SHReductionQryRequest request) => PTrade.QuerySHReduction(request);
        public Task<Reply<SZReductionQryResponse>> QuerySZReduction(SZReductionQryRequest request) => PTrade.QuerySZReduction(request);
        public Task<Reply<SecuEnVoteInfoGetResponse>> QuerySecuEnVoteInfoGet(SecuEnVoteInfoGetRequest request) => PTrade.QuerySecuEnVoteInfoGet(request);
        public Task<Reply<SecuVoteListResponse>> QuerySecuVoteList(SecuVoteListRequest request) => PTrade.QuerySecuVoteList(request);
        public Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu(StratetgyMallMenuRequest request) => PTrade.QueryStrategyMallMenu(request);
        public Task<Reply<StrategySchemeDealQryResponse>> QueryStrategySchemeDeal(StrategySchemeDealQryRequest request) => PTrade.QueryStrategySchemeDeal(request);
        public Task<Reply<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetail(StrategySchemeDetailQryRequest request) => PTrade.QueryStrategySchemeDetail(request);
        public Task<Reply<StrategySchemeEntrustQryResponse>> QueryStrategySchemeEntrust(StrategySchemeEntrustQryRequest request) => PTrade.QueryStrategySchemeEntrust(request);
        public Task<Reply<StrategySchemeInfoQryResponse>> QueryStrategySchemeInfo(StrategySchemeInfoQryRequest request) => PTrade.QueryStrategySchemeInfo(request);
        public Task<Reply<StratetgySignalResponse>> QueryStrategySignal(StratetgySignalRequest request) => PTrade.QueryStrategySignal(request);
        public Task<Reply<TerminalConfigQryResponse>> QueryTerminalConfig(TerminalConfigQryRequest request) => PTrade.QueryTerminalConfig(request);
        public Task<Reply<TerminalNoticeQryResponse>> QueryTerminalNotice(TerminalNoticeQryRequest request) => PTrade.QueryTerminalNotice(request);
        public Task<Reply<TransferCapitalQryResponse>> QueryTransferCapital(TransferCapitalQryRequest request) => PTrade.QueryTransferCapital(request);
        public Task<Reply<AppropriateImformationRecordResponse>> RecordAppropriateImformation(AppropriateImformationRecordRequest request) => PTrade.RecordAppropriateImformation(request);
        public Task<Reply<RecordRiskAgreementSignBySignNoResponse>> RecordRiskAgreementSignBySignNo(RecordRiskAgreementSignBySignNoRequest request) => PTrade.RecordRiskAgreementSignBySignNo(request);
        public Task<Reply<RecordRiskAgreementSignFlowResponse>> RecordRiskAgreementSignFlow(RecordRiskAgreementSignFlowRequest request) => PTrade.RecordRiskAgreementSignFlow(request);
        public Task<Reply<RiskAgreementCheckResponse>> RiskAgreementCheck(RiskAgreementCheckRequest request) => PTrade.RiskAgreementCheck(request);
        public Task<Reply<RiskAgreementFileGetResponse>> RiskAgreementFileGet(RiskAgreementFileGetRequest request) => PTrade.RiskAgreementFileGet(request);
        public Task<Reply<RiskStockPromptInfoQryResponse>> RiskStockPromptInfoQry(RiskStockPromptInfoQryRequest request) => PTrade.RiskStockPromptInfoQry(request);
        public Task<Reply<RiskTriggerInfoSaveResponse>> SaveRiskTriggerInfo(RiskTriggerInfoSaveRequest request) => PTrade.SaveRiskTriggerInfo(request);
        public Task<Reply<SecuBatchEntrustResponse>> SecuBatchEntrust(SecuBatchEntrustRequest request) => PTrade.SecuBatchEntrust(request);
        public Task<Reply<SecuETFWithdrawResponse>> SecuETFWithdraw(SecuETFWithdrawRequest request) => PTrade.SecuETFWithdraw(request);
        public Task<Reply<SecuHeartbeatResponse>> SecuHeartbeat(SecuHeartbeatRequest request) => PTrade.SecuHeartbeat(request);
        public Task<Reply<EntrustResponse>> SecuprtEntrustPriceStr(SecuprtEntrustRequest request) => PTrade.SecuprtEntrustPriceStr(request);
        public Task<Reply<EligSurveySetResponse>> SetEligSurvey(EligSurveySetRequest request) => PTrade.SetEligSurvey(request);
        public Task<Reply<AgreementInfoSignResponse>> SignAgreementInfo(AgreementInfoSignRequest request) => PTrade.SignAgreementInfo(request);
        public Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request) => PTrade.SignExtAssetAgreement(request);
        public Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(ExteilgOfAgreementSignRequest request) => PTrade.SignExteilgOfAgreement(request);
        public Task<Reply<StrategyInfoQryResponse>> StrategyInfoQry(StrategyInfoQryRequest request) => PTrade.StrategyInfoQry(request);
        public Task<Reply<StrategySchemeBuildResponse>> StrategySchemeBuild(StrategySchemeBuildRequest request) => PTrade.StrategySchemeBuild(request);
        public Task<Reply<StrategySchemeDeleteResponse>> StrategySchemeDelete(StrategySchemeDeleteRequest request) => PTrade.StrategySchemeDelete(request);
        public Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuild(StrategySchemeDetailBuildRequest request) => PTrade.StrategySchemeDetailBuild(request);
        public Task<Reply<StrategySchemeDetailPauseResponse>> StrategySchemeDetailPause(StrategySchemeDetailPauseRequest request) => PTrade.StrategySchemeDetailPause(request);
        public Task<Reply<StrategySchemeDetailWithdrawResponse>> StrategySchemeDetailWithdraw(StrategySchemeDetailWithdrawRequest request) => PTrade.StrategySchemeDetailWithdraw(request);
        public Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(StrategySchemeEntrustRequest request) => PTrade.StrategySchemeEntrust(request);
        public Task<Reply<StrategySchemePauseResponse>> StrategySchemePause(StrategySchemePauseRequest request) => PTrade.StrategySchemePause(request);
        public Task<Reply<StrategySchemeUpdateResponse>> StrategySchemeUpdate(StrategySchemeUpdateRequest request) => PTrade.StrategySchemeUpdate(request);
        public Task<Reply<StrategySchemeWithdrawResponse>> StrategySchemeWithdraw(StrategySchemeWithdrawRequest request) => PTrade.StrategySchemeWithdraw(request);
        public Task<Reply<StrategySignalmngQryResponse>> StrategySignalMngQry(StrategySignalmngQryRequest request) => PTrade.StrategySignalMngQry(request);
        public Task<Reply<StrategySignalStockQryResponse>> StrategySignalStockQry(StrategySignalStockQryRequest request) => PTrade.StrategySignalStockQry(request);
        public Task<Reply<StrategyStockCheckResponse>> StrategyStockCheck(StrategyStockCheckRequest request) => PTrade.StrategyStockCheck(request);
        public Task<Reply<CapitalTransferResponse>> USTExchangeTransfer(CapitalTransferRequest request) => PTrade.USTExchangeTransfer(request);
        public Task<Reply<TransferCapitalUpdateResponse>> UpdateTransferCapital(TransferCapitalUpdateRequest request) => PTrade.UpdateTransferCapital(request);
        public Task<Reply<UploadMenuOperationResponse>> UploadMenuOperation(UploadMenuOperationRequest request) => PTrade.UploadMenuOperation(request);
        public Task<Reply<UserGroupAccountQryResponse>> UserGroupAccountQry(UserGroupAccountQryRequest request) => PTrade.UserGroupAccountQry(request);
        public Task<Reply<AgreementInfoWithdrawResponse>> WithdrawAgreementInfo(AgreementInfoWithdrawRequest request) => PTrade.WithdrawAgreementInfo(request);
        public Task<Reply<BondTradeBtjrealtimeQryResponse>> BondTradeBtjrealtimeQry(BondTradeBtjrealtimeQryRequest request) => PTrade.BondTradeBtjrealtimeQry(request);
        public Task<Reply<BondTradeCancelResponse>> BondTradeCancelEntrust(BondTradeCancelRequest request) => PTrade.BondTradeCancelEntrust(request);
        public Task<Reply<ExtfinBprEntrustResponse>> ExtfinBprEntrust(ExtfinBprEntrustRequest request) => PTrade.ExtfinBprEntrust(request);
        public Task<Reply<ExtfinCbsBprBpuEntrustResponse>> ExtfinCbsBprBpuEntrust(ExtfinCbsBprBpuEntrustRequest request) => PTrade.ExtfinCbsBprBpuEntrust(request);
        public Task<Reply<ExtfinCbsEntrustResponse>> ExtfinCbsEntrust(ExtfinCbsEntrustRequest request) => PTrade.ExtfinCbsEntrust(request);
        public Task<Reply<EntrustResponse>> IncomeEntrust(IncomeEntrustRequest request) => PTrade.IncomeEntrust(request);
        public Task<Reply<ExtfinCbsBprBptQyrResponse>> QueryExtfinCbsBprBpt(ExtfinCbsBprBptQyrRequest request) => PTrade.QueryExtfinCbsBprBpt(request);
        public Task<Reply<ExtfinContractQyrResponse>> QueryExtfinContract(ExtfinContractQyrRequest request) => PTrade.QueryExtfinContract(request);
        public Task<Reply<RefApplyCompactQryResponse>> QueryRefApplyCompact(RefApplyCompactQryRequest request) => PTrade.QueryRefApplyCompact(request);
        public Task<Reply<RefApplyEntrustQryResponse>> QueryRefApplyEntrust(RefApplyEntrustQryRequest request) => PTrade.QueryRefApplyEntrust(request);
        public Task<Reply<RefLendCompactQryResponse>> QueryRefLendCompact(RefLendCompactQryRequest request) => PTrade.QueryRefLendCompact(request);
        public Task<Reply<SecuBprEntrustQyrResponse>> QuerySecuBprEntrust(SecuBprEntrustQyrRequest request) => PTrade.QuerySecuBprEntrust(request);
        public Task<Reply<RefAdvanceReportResponse>> RefAdvanceReport(RefAdvanceReportRequest request) => PTrade.RefAdvanceReport(request);
        public Task<Reply<RefExtConfirmResponse>> RefExtConfirm(RefExtConfirmRequest request) => PTrade.RefExtConfirm(request);
        public Task<Reply<RefApplyExtResponse>> RefRefApplyExt(RefApplyExtRequest request) => PTrade.RefRefApplyExt(request);
        public Task<Reply<RefApplyExtResponse>> RefApplyExt(RefApplyExtRequest request) => PTrade.RefApplyExt(request);
        public Task<Reply<EntrustResponse>> SecuBprBpnEntrust(SecuBprEntrustRequest request) => PTrade.SecuBprBpnEntrust(request);
        public Task<Reply<EntrustResponse>> ThirdBoardEntrust(EntrustRequest request) => PTrade.ThirdBoardEntrust(request);
        public Task<Reply<SchemeForceCancelResponse>> SchemeForceCancel(SchemeForceCancelRequest request) => PTrade.SchemeForceCancel(request);
        public Task<Reply<SchemeRecoverOrPauseResponse>> SchemeRecoverOrPause(SchemeRecoverOrPauseRequest request) => PTrade.SchemeRecoverOrPause(request);
        public Task<Reply<BondBidBookEntrustResponse>> BondBidBookEntrust(BondBidBookEntrustRequest request) => PTrade.BondBidBookEntrust(request);
        public Task<Reply<HisDataStockQryResponse>> QueryHisDataStock(HisDataStockQryRequest request) => PTrade.QueryHisDataStock(request);
        public Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCode(QueryStrategyStockCodeRequest request) => PTrade.QueryStrategyStockCode(request);
        public Task<Reply<ThirdBoardNewShareInfoResponse>> QueryThirdBoardNewShareInfo(ThirdBoardNewShareInfoRequest request) => PTrade.QueryThirdBoardNewShareInfo(request);
        public Task<Reply<IncomeBondEntrustResponse>> IncomeBondEntrust(IncomeBondEntrustRequest request) => PTrade.IncomeBondEntrust(request);
        public Task<Reply<IncomeBondPutBackEntrustResponse>> IncomeBondPutBackEntrust(IncomeBondPutBackEntrustRequest request) => PTrade.IncomeBondPutBackEntrust(request);
        public Task<Reply<IncomeBondPutBackWithdrawResponse>> IncomeBondPutBackWithdraw(IncomeBondPutBackWithdrawRequest request) => PTrade.IncomeBondPutBackWithdraw(request);
        public Task<Reply<IncomeBondWithdrawResponse>> IncomeBondWithdraw(IncomeBondWithdrawRequest request) => PTrade.IncomeBondWithdraw(request);
        public Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataQry(MultiStrategyDataQryRequest request) => PTrade.MultiStrategyDataQry(request);
        public Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataSet(MultiStrategyDataSetRequest request) => PTrade.MultiStrategyDataSet(request);
        public Task<Reply<StratetgyFavoriteResponse>> StratetgyFavorite(StratetgyFavoriteRequest request) => PTrade.StratetgyFavorite(request);
        public Task<Reply<StratetgySubscribeResponse>> StratetgySubscribe(StratetgySubscribeRequest request) => PTrade.StratetgySubscribe(request);
        public Task<Reply<PreSecuprtEntrustQryResponse>> QueryPreSecuprtEntrust(PreSecuprtEntrustQryRequest request) => PTrade.QueryPreSecuprtEntrust(request);

        // The pushed order, deal and scheme returns are read as PTradeApi reads them.
        public DealReturn OnDealReturn(byte[] data) => PTrade.OnDealReturn(data);
        public EntrustReturn OnEntrustReturn(byte[] data) => PTrade.OnEntrustReturn(data);
        public SchemeDealReturn OnSchemeDealReturn(byte[] data) => PTrade.OnSchemeDealReturn(data);
        public SchemeEntrustReturn OnSchemeEntrustReturn(byte[] data) => PTrade.OnSchemeEntrustReturn(data);

        // What nothing built calls on this API: like the other APIs' unsupported calls, these
        // throw.
        public Task<Reply<ExtuserAgencyQryResponse>> ExtuserAgencyQry(ExtuserAgencyQryRequest request) => throw new NotSupportedException();
        public Task<Reply<MarginQuoteCalResponse>> MarginQuoteCal(MarginQuoteCalRequest request) => throw new NotSupportedException();
        public Task<Reply<QueryBranchInfoResponse>> QueryBranchInfo(QueryBranchInfoRequest request) => throw new NotSupportedException();
        public Task<Reply<DayTradeStrategySchemeIncomeQryResponse>> QueryDayTradeStrategySchemeIncome(DayTradeStrategySchemeIncomeQryRequest request) => throw new NotSupportedException();
        public Task<Reply<ExtcbpAssetQuoteQryResponse>> QueryExtcbpAssetQuote(ExtcbpAssetQuoteQryRequest request) => throw new NotSupportedException();
        public Task<Reply<HKHisDealQryResponse>> QueryHKHisDeal(HKHisDealQryRequest request) => throw new NotSupportedException();
        public Task<Reply<QueryOpStationFormatResponse>> QueryOpStationFormat(QueryOpStationFormatRequest request) => throw new NotSupportedException();
        public Task<Reply<EntrustResponse>> SecuEntrustPriceStr(EntrustRequest request) => throw new NotSupportedException();
        public Task<Reply<TerminalNoticeConfirmResponse>> TerminalNoticeConfirm(TerminalNoticeConfirmRequest request) => throw new NotSupportedException();
    }
}
