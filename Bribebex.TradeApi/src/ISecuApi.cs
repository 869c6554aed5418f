/*
 * Declares the securities trading client's operations: login and logout, cash, Hong Kong and
 * margin orders with their queries, bond trading, bank and internal transfers, subscriptions,
 * voting, suitability surveys and agreements, and strategy schemes. Most members take one request
 * object and return a Task of Reply wrapping a matching response type, so each call is awaited for
 * one reply. One group instead takes a request plus a caller-supplied integer requestId and
 * returns an int at once. The On...Return members take raw byte arrays and return typed entrust,
 * deal and scheme records. The interface extends ITradeApi, so an implementation must also provide
 * that interface's members.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface ISecuApi : ITradeApi
    {
        #region 登录、登出
        // 登录(客户端不需要初始化查询营业部信息可直接登录：客户号登录方式时通讯公司为：YXP001、YXMQ001；客户账户登录方式时通讯公司为：YXP001)
        Task<Reply<LoginResponse>> Login(LoginRequest request);

        // 营业部信息查询
        Task<Reply<QueryBranchInfoResponse>> QueryBranchInfo(QueryBranchInfoRequest request);

        // 修改密码
        Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request);

        // 查询对接柜台菜单操作编号
        Task<Reply<AcquireMenuResponse>> QueryAcquireMenu(AcquireMenuRequest request);

        // 交易所开市状态查询(Request中的参数，公司要求根本没有用)
        Task<Reply<ExchangeDateQryResponse>> QueryExchangeDate(ExchangeDateQryRequest request);

        // 股东账户查询
        Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request);

        // 客户资金账户查询(交易密码非必填)
        Task<Reply<FundAccountQryResponse>> QueryFundAccount(FundAccountQryRequest request);

        // 登出
        Task<Reply<LogoutResponse>> Logout(LogoutRequest request);
        #endregion

        #region 交易、查询
        // 交易密码验证
        Task<Reply<InputConfirmResponse>> InputConfirm(InputConfirmRequest request);

        // 查询可买
        Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(EnableBuyQryRequest request);

        // 买入卖出委托
        Task<Reply<EntrustResponse>> Entrust(EntrustRequest request);

        // 夜盘委托买入卖出
        Task<Reply<EntrustResponse>> NightEntrust(EntrustRequest request);

        // 夜盘委托删除
        Task<Reply<NightEntrustDeleteResponse>> NightEntrustDelete(NightEntrustDeleteRequest request);

        // 批量交易
        Task<Reply<SecuBatchEntrustResponse>> SecuBatchEntrust(SecuBatchEntrustRequest request);

        // 委托查询
        Task<Reply<EntrustQryResponse>> QueryEntrust(EntrustQryRequest request);

        // 成交查询
        Task<Reply<DealQryResponse>> QueryDeal(DealQryRequest request);

        // 持仓查询
        Task<Reply<PositionQryResponse>> QueryPosition(PositionQryRequest request);

        // 普通资金查询
        Task<Reply<CapitalQryResponse>> QueryCapital(CapitalQryRequest request);

        // 资金流水查询
        Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlow(CapitalFlowQryRequest request);

        // 交割单查询
        Task<Reply<DeliveryOrderQryResponse>> QueryDeliveryOrder(DeliveryOrderQryRequest request);

        // 历史委托查询
        Task<Reply<HisEntrustQryResponse>> QueryHisEntrust(HisEntrustQryRequest request);

        // 历史成交查询
        Task<Reply<HisDealQryResponse>> QueryHisDeal(HisDealQryRequest request);

        // 历史资金流水查询
        Task<Reply<HisCapitalFlowQryResponse>> QueryHisCapitalFlow(HisCapitalFlowQryRequest request);

        // 夜盘委托查询
        Task<Reply<NightEntrustQryResponse>> QueryNightEntrust(NightEntrustQyrRequest request);

        // 查询资金流水，字段和QueryCapitalFlow只是几个字段不同
        Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowUF20(CapitalFlowQryRequest request);

        // 基金代码表查询(使用字段比较少，请根据实际情况使用，如若解析后乱码，请适当调整单码和三倍编码的转换方式)
        Task<Reply<OFCodeTableQryResponse>> QueryOFCodeTable(OFCodeTableQryRequest request);

        // 当前交易日买入历史数据股票查询(当前交易日买入，历史委托中股票可卖的数量)
        Task<Reply<HisDataStockQryResponse>> QueryHisDataStock(HisDataStockQryRequest request);

        //【港股通资产实时行情查询】
        Task<Reply<ExtcbpAssetQuoteQryResponse>> QueryExtcbpAssetQuote(ExtcbpAssetQuoteQryRequest request);

        //【ETF基金代码查询】ETF基金代码查询
        Task<Reply<ETFCodeQryResponse>> QueryETFCode(ETFCodeQryRequest request);

        //【ETF基金申赎成份明细查询】
        Task<Reply<ETFComponentQryResponse>> QueryETFComponent(ETFComponentQryRequest request);

        //【AH基金拆分合并赎回委托查询】
        Task<Reply<AHFundWithdrawResponse>> AHFundWithdraw(AHFundWithdrawRequest request);

        //【AH股申购委托】
        Task<Reply<EntrustResponse>> AHFundMerge(AHFundMergeRequest request);

        //【AH股赎回委托】
        Task<Reply<EntrustResponse>> AHFundSplit(AHFundSplitRequest request);

        //【AH基金转托管委托】
        Task<Reply<EntrustResponse>> AHFundTrans(AHFundTransRequest request);

        //【查询LOF基金折算份额】
        Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFMergeSplitAmount(LOFMergeSplitAmountQryRequest request);

        //【查询基金折算份额】
        Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundMergeSplitAmount(FundMergeSplitAmountQryRequest request);

        //【AH基金拆分合并赎回委托查询】
        Task<Reply<AHFundEntrustQryResponse>> QueryAHFundEntrust(AHFundEntrustQryRequest request);

        //【AH基金拆分合并赎回历史委托查询】
        Task<Reply<AHFundHisEntrustQryResponse>> QueryAHFundHisEntrust(AHFundHisEntrustQryRequest request);

        //【银行信息查询】查询资金存管银行信息，查询银证转账的银行信息
        Task<Reply<BankInfoQryResponse>> QueryBankInfo(BankInfoQryRequest request);

        //【银证转账流水信息查询】银证转账流水信息查询
        Task<Reply<SerialNoQryResponse>> QuerySerialNo(SerialNoQryRequest request);

        //【银证转账流水查询】银证转账流水查询
        Task<Reply<BankTransferQryResponse>> QueryBankTransfer(BankTransferQryRequest request);

        //【银证转账】银证转账
        Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request);

        //【一键转账】一键转账
        Task<Reply<BankSecuTransferResponse>> OneKeyTransfer(BankSecuTransferRequest request);

        //【资金划转单元资金查询】资金划转单元资金查询
        Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request);

        //【资金内部划转】资金内部划转
        Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request);

        //【美元兑换人民币】美元兑换人民币(调用【资金内部划转】接口： sChannelId = 1通道，sCompanyId = YXP001)
        Task<Reply<CapitalTransferResponse>> USTExchangeTransfer(CapitalTransferRequest request);

        //【可申购码查询】查询可申购品种
        Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo(HisLuckyInfoQryRequest request);

        //【网上申购历史中签最新】查询可申购品种
        Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request);

        //【网上申购历史中签结果查询】查询可申购品种
        Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(HisPurchaseMatchQryRequest request);

        //【申购额度查询】
        Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(PurchaseQuotaQryRequest request);

        //【约定申购资金查询】
        Task<Reply<SecuprtEnableBalanceResponse>> QuerySecuprtEnableBalance(SecuprtEnableBalanceRequest request);

        //【约定申购解约】
        Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdraw(SecuprtWithdrawRequest request);

        //【约定申购委托】
        Task<Reply<EntrustResponse>> SecuprtEntrust(SecuprtEntrustRequest request);

        //【约定申购委托查询】
        Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(SecuprtEntrustQryRequest request);

        //【约定申购成交查询】
        Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(SecuprtDealQryRequest request);

        //【约定申购历史委托】
        Task<Reply<SecuprtHisEntrustQryResponse>> QuerySecuprtHisEntrust(SecuprtHisEntrustQryRequest request);

        //【ETF基金认购赎回撤单】
        Task<Reply<SecuETFWithdrawResponse>> SecuETFWithdraw(SecuETFWithdrawRequest request);

        //【场内纯债回购交易】
        Task<Reply<IncomeBondEntrustResponse>> IncomeBondEntrust(IncomeBondEntrustRequest request);

        //【IncomeBondWithdraw】
        Task<Reply<IncomeBondWithdrawResponse>> IncomeBondWithdraw(IncomeBondWithdrawRequest request);

        //【IncomeBondPutBackEntrust】
        Task<Reply<IncomeBondPutBackEntrustResponse>> IncomeBondPutBackEntrust(IncomeBondPutBackEntrustRequest request);

        //【IncomeBondPutBackWithdraw】
        Task<Reply<IncomeBondPutBackWithdrawResponse>> IncomeBondPutBackWithdraw(IncomeBondPutBackWithdrawRequest request);

        //【InsideFundSubcribe】
        Task<Reply<InsideFundSubcribeResponse>> InsideFundSubcribe(InsideFundSubcribeRequest request);

        //【QueryBondImpawn】
        Task<Reply<BondImpawnQryResponse>> QueryBondImpawn(BondImpawnQryRequest request);

        //【SecuVoteInfo】
        Task<Reply<SecuVoteInfoResponse>> QueryOnlineVoteInfo(SecuVoteInfoRequest request);

        //【SecuVoteList】
        Task<Reply<SecuVoteListResponse>> QuerySecuVoteList(SecuVoteListRequest request);

        //【SecuVoteResult】
        Task<Reply<SecuVoteResultResponse>> QueryOnlineVoteResult(SecuVoteResultRequest request);

        //【SecuHisVoteResult】
        Task<Reply<SecuVoteResultResponse>> QueryHisOnlineVoteResult(SecuHisVoteResultRequest request);

        //【ExtsecuLimitStockQry】
        Task<Reply<ExtsecuLimitStockQryResponse>> QueryExtsecuLimitStock(ExtsecuLimitStockQryRequest request);

        //【SecuEnVoteInfoGet】
        Task<Reply<SecuEnVoteInfoGetResponse>> QuerySecuEnVoteInfoGet(SecuEnVoteInfoGetRequest request);

        /// <summary>
        /// Takes the same SecuprtEntrustRequest and returns the same EntrustResponse as
        /// SecuprtEntrust, so a caller fills in the same request object for either method. The
        /// signature does not show how the two calls differ.
        /// </summary>
        Task<Reply<EntrustResponse>> SecuprtEntrustPriceStr(SecuprtEntrustRequest request);

        /// <summary>
        /// Has the same request and reply types as Entrust, NightEntrust, HKEntrust and
        /// ThirdBoardEntrust. Which of these a caller invokes selects the operation; the request
        /// type does not.
        /// </summary>
        Task<Reply<EntrustResponse>> SecuEntrustPriceStr(EntrustRequest request);

        /// <summary>
        /// Mirrors MarginEntrust: both take a MarginEntrustRequest and return an EntrustResponse.
        /// The existing note on MarginEntrust about direction and entrustWay values applies to this
        /// request type as well.
        /// </summary>
        Task<Reply<EntrustResponse>> MarginEntrustPriceStr(MarginEntrustRequest request);

        #region 债券相关
        //【提前赎回委托】
        Task<Reply<BondBidAnsEntrustResponse>> BondBidAnsEntrust(BondBidAnsEntrustRequest request);

        //【到期兑付委托】
        Task<Reply<BondBidAskEntrustResponse>> BondBidAskEntrust(BondBidAskEntrustRequest request);

        //【提前购回委托】
        Task<Reply<BondBidBookEntrustResponse>> BondBidBookEntrust(BondBidBookEntrustRequest request);

        //【询价成交撤销】
        Task<Reply<BondInquiryQuoteQrespEntrustResponse>> BondInquiryQuoteQrespEntrust(BondInquiryQuoteQrespEntrustRequest request);

        //【询价成交报价】
        Task<Reply<BondInquiryQuoteEntrustResponse>> BondInquiryQuoteEntrust(BondInquiryQuoteEntrustRequest request);

        //【询价成交】
        Task<Reply<BondInquiryEntrustResponse>> BondInquiryEntrust(BondInquiryEntrustRequest request);

        //【报价应价报价通知】
        Task<Reply<BondConsultEntrustResponse>> BondConsultEntrust(BondConsultEntrustRequest request);

        //【报价应价成交撤销】
        Task<Reply<BondConsultComfirmEntrustResponse>> BondConsultComfirmEntrust(BondConsultComfirmEntrustRequest request);

        //【点击成交点击报价】
        Task<Reply<BondClickEntrustResponse>> BondClickEntrust(BondClickEntrustRequest request);

        //【点击成交应价可点报价】
        Task<Reply<BondClickRspEntrustResponse>> BondClickComfirmEntrust(BondClickRspEntrustRequest request);

        //【竞价交易委托】
        Task<Reply<BondTradeWithdrawEnterResponse>> BondTradeWithdrawEnter(BondTradeWithdrawEnterRequest request);

        //【竞价交易委托查询】
        Task<Reply<BondTradeEntrustQryResponse>> BondTradeEntrustQry(BondTradeEntrustQryRequest request);

        //【竞价交易成交查询】
        Task<Reply<BondTradeBtTransInfoQryResponse>> BondTradeBtTransInfoQry(BondTradeBtTransInfoQryRequest request);

        //【查询债券发行方和承销商单位代码】
        Task<Reply<ExtuserAgencyQryResponse>> ExtuserAgencyQry(ExtuserAgencyQryRequest request);

        //【查询个人债券交易员代码】
        Task<Reply<ExtuserBondTraderQryResponse>> ExtuserBondTraderQry(ExtuserBondTraderQryRequest request);

        //【查询个人债券投资者代码】
        Task<Reply<ExtuserBondInvestorInfoQryResponse>> ExtuserBondInvestorInfoQry(ExtuserBondInvestorInfoQryRequest request);

        //【查询债券盘口行情】
        Task<Reply<AssetSecuBondTradeEntrustHqQryResponse>> AssetSecuBondTradeEntrustHqQry(AssetSecuBondTradeEntrustHqQryRequest request);

        //【当前报价明细查询】
        Task<Reply<BondBidBookInfoQryResponse>> BondBidBookInfoQry(BondBidBookInfoQryRequest request);

        //【查询净价报价委托债券价格】
        Task<Reply<BondBidCbpPriceQryResponse>> BondBidCbpPriceHqQry(BondBidCbpPriceQryRequest request);
        #endregion

        // 股票代码录入
        Task<Reply<InputConfirmResponse>> SecuCodeEnter(SecuCodeEnterRequest request);

        // 查询可买数量
        Task<Reply<EnableBuyQryResponse>> QuerySecuMaxBuy(SecuMaxBuyQryRequest request);

        #region 融资融券
        // 信用买卖交易(融资买入方向为1，融券卖出方向为0， entrustWay填0)
        Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request);

        // 信用委托撤单
        Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request);

        //融资归还  
        Task<Reply<EntrustResponse>> MarginCashReturn(MarginCashReturnRequest request);

        //融券归还 
        Task<Reply<EntrustResponse>> MarginSecuReturn(MarginSecuReturnRequest request);

        //担保品划转  
        Task<Reply<EntrustResponse>> MarginAssureCommit(MarginAssureCommitRequest request);

        //信用资金查询 
        Task<Reply<CapitalQryResponse>> QueryMarginCapital(CapitalQryRequest request);

        //信用持仓查询  
        Task<Reply<PositionQryResponse>> QueryMarginPosition(PositionQryRequest request);

        //信用委托查询 
        Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest request);

        //信用成交查询  
        Task<Reply<MarginDealQryResponse>> QueryMarginDeal(MarginDealQryRequest request);

        //历史委托查询  
        Task<Reply<MarginHisEntrustQryResponse>> QueryMarginHisEntrust(MarginHisEntrustQryRequest request);

        //信用资产查询  
        Task<Reply<CreditAssetQryResponse>> QueryCreditAsset(CreditAssetQryRequest request);

        //信用资产查询   
        Task<Reply<CreditAssetQryResponse>> QueryCALVORIACreditAsset(CreditAssetQryRequest request);

        //信用资产查询  
        Task<Reply<CreditAssetQryResponse>> QueryCYLENOCreditAsset(CreditAssetQryRequest request);

        //信用集中资金查询  
        Task<Reply<CapitalQryResponse>> QueryMarginEnFinCapital(CapitalQryRequest request);

        //信用账户最大可用额度查询  
        Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuota(PurchaseQuotaQryRequest request);

        //融资融券标的证券资料查询  
        Task<Reply<MarglorneVexInfoQryResponse>> QueryMarglorneVexInfo(MarglorneVexInfoQryRequest request);

        //融资融券指定委托证券最大可委托数量查询  
        Task<Reply<MarginTargetStockInfoQryResponse>> QueryMarginTargetStockInfo(MarginTargetStockInfoQryRequest requset);

        //卖券还款最大可委托数量查询  
        Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request);

        //合同信息查询  
        Task<Reply<MarginCompactQryResponse>> QueryMarginCompact(MarginCompactQryRequest request);

        //合同流水查询 
        Task<Reply<MarginCompactFlowQryResponse>> QueryMarginCompactFlow(MarginCompactFlowQryRequest request);

        //担保品冻结  
        Task<Reply<MarginCollateralFrozeResponse>> MarginCollateralFroze(MarginCollateralFrozeRequest request);

        //担保品解冻  
        Task<Reply<MarginCollateralUnfrozeResponse>> MarginCollateralUnfroze(MarginCollateralUnfrozeRequest request);

        //融资融券合约申请  
        Task<Reply<MarginCompactApplyResponse>> MarginCompactApply(MarginCompactApplyRequest request);

        //查询可做担保可卖数  
        Task<Reply<CrdtAssureEnableResponse>> QueryCrdtAssureEnable(CrdtAssureEnableRequest request);

        //信用客户利率查询 
        Task<Reply<MarginClientRateResponse>> QueryMarginClientRate(MarginClientRateRequest request);

        //担保标的证券最大可委托证券查询  
        Task<Reply<MarginEnSloSecuResponse>> QueryMarginEnSloSecu(MarginEnSloSecuRequest request);  

        //融资融券合约申请查询  
        Task<Reply<MarginCompactApplyQryResponse>> QueryMarginCompactApply(MarginCompactApplyQryRequest request);  

        //融资融券合约规则查询 
        Task<Reply<MarginCompactRuleQryResponse>> QueryMarginCompactRule(MarginCompactRuleQryRequest request);  

        //负债变化流水查询 
        Task<Reply<MarginDebtsChangeQryResponse>> QueryMarginDebtsChange(MarginDebtsChangeQryRequest request);  

        //历史负债变化流水查询  
        Task<Reply<MarginDebtsChangeHisQryResponse>> QueryMarginHisDebtsChange(MarginDebtsChangeHisQryRequest request);  

        //大股东限售股转融通报价查询   
        Task<Reply<LimitShareHolderQuoteQryResponse>> QueryLimitShareHolderQuote(LimitShareHolderQuoteQryRequest request);  

        //限售股解禁明细查询  
        Task<Reply<LimitInfoQryResponse>> QueryLimitInfo(LimitInfoQryRequest request);  

        //转融通报价调整查询 
        Task<Reply<MarginQuoteAdjustQryResponse>> QueryMarginQuoteAdjust(MarginQuoteAdjustQryRequest request);  

        //转融通报价调整委托  
        Task<Reply<MarginQuoteAdjustResponse>> MarginQuoteAdjust(MarginQuoteAdjustRequest request);  

        //转融通报价调整撤销  
        Task<Reply<MarginQuoteAdjustWithdrawResponse>> MarginQuoteAdjustWithdraw(MarginQuoteAdjustWithdrawRequest request);  

        //转融通费用计算  
        Task<Reply<MarginQuoteCalResponse>> MarginQuoteCal(MarginQuoteCalRequest request);
        #endregion

        //资金费用流水
        Task<Reply<CashFlowQryResponse>> QueryCashFlow(CashFlowQryRequest request);

        #endregion

        #region 港股
        // 港股交易密码验证(client_type为6)
        Task<Reply<InputConfirmResponse>> HKInputConfirm(InputConfirmRequest request);

        // 港股查询可买
        Task<Reply<EnableBuyQryResponse>> QueryHKEnableBuy(EnableBuyQryRequest request);

        // 港股买入卖出委托(买入为1，卖出为2)
        Task<Reply<EntrustResponse>> HKEntrust(EntrustRequest request);

        // 港股委托查询
        Task<Reply<EntrustQryResponse>> QueryHKEntrust(EntrustQryRequest request);

        // 港股成交查询
        Task<Reply<DealQryResponse>> QueryHKDeal(DealQryRequest request);

        // 港股持仓查询
        Task<Reply<PositionQryResponse>> QueryHKPosition(PositionQryRequest request);

        // 港股价格档位查询
        Task<Reply<HKPriceQryResponse>> QueryHKPrice(HKPriceQryRequest request);

        // 港股历史委托查询
        Task<Reply<HKHisEntrustQryResponse>> QueryHKHisEntrust(HKHisEntrustQryRequest request);

        // 港股普通资金查询
        Task<Reply<CapitalQryResponse>> QueryHKCapital(CapitalQryRequest request);

        // 港股历史成交查询
        Task<Reply<HKHisDealQryResponse>> QueryHKHisDeal(HKHisDealQryRequest request);
        #endregion

        #region 专属服务
        //风险承受能力等级测评获取题库
        Task<Reply<EligQuestionQryResponse>> QueryEligQuestion(EligQuestionQryRequest request);

        //风险承受能力等级测评查询
        Task<Reply<EligAnswerQryResponse>> QueryEligAnswer(EligAnswerQryRequest request);

        //风险承受能力等级测评
        Task<Reply<EligSurveySetResponse>> SetEligSurvey(EligSurveySetRequest request);

        //专属服务权益查询
        Task<Reply<AppropriateEnjoyQryResponse>> QueryAppropriateEnjoy(AppropriateEnjoyQryRequest request);

        //销售适当性登记流水查询
        Task<Reply<AppropriateSecutradeJourResponse>> JourAppropriateSecutrade(AppropriateSecutradeJourRequest request);

        //投资者重要信息告知记录查询
        Task<Reply<AppropriateImformationRecordResponse>> RecordAppropriateImformation(AppropriateImformationRecordRequest request);

        //协议模板查询
        Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(ExteilgOfAgreementModelQryRequest request);

        //协议签署
        Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(ExteilgOfAgreementSignRequest request);
 
        //协议查询
        Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(ExteilgOfAgreementQryRequest request);
 
        //普通资产大股东交易_7.5查询大股东信息
        Task<Reply<MajorShareholderQryResponse>> QueryMajorShareholder(MajorShareholderQryRequest request);
 
        //普通资产大股东交易_7.7删除大股东账户
        Task<Reply<MajorShareholderDeleteResponse>> DeleteMajorShareholder(MajorShareholderDeleteRequest request);
 
        //普通资产大股东交易_7.8添加大股东账户
        Task<Reply<MajorShareholderAddResponse>> AddMajorShareholder(MajorShareholderAddRequest request);
 
        //沪A大宗交易_7.20沪A大宗交易查询
        Task<Reply<SHReductionQryResponse>> QuerySHReduction(SHReductionQryRequest request);
 
        //深A大宗交易查询
        Task<Reply<SZReductionQryResponse>> QuerySZReduction(SZReductionQryRequest request);
 
        //终端消息_7.9查询终端权益配置
        Task<Reply<TerminalConfigQryResponse>> QueryTerminalConfig(TerminalConfigQryRequest request);
 
        //终端消息_7.10终端通知确认
        Task<Reply<TerminalNoticeConfirmResponse>> TerminalNoticeConfirm(TerminalNoticeConfirmRequest request);
 
        //终端消息_7.11终端通知查询
        Task<Reply<TerminalNoticeQryResponse>> QueryTerminalNotice(TerminalNoticeQryRequest request);
 
        //合同签署_7.12查询个人合同
        Task<Reply<AgreementInfoQryResponse>> QueryAgreementInfo(AgreementInfoQryRequest request);
 
        //合同签署_7.13签署个人合同
        Task<Reply<AgreementInfoSignResponse>> SignAgreementInfo(AgreementInfoSignRequest request);
 
        //合同签署_7.14个人合同撤销或删除
        Task<Reply<AgreementInfoWithdrawResponse>> WithdrawAgreementInfo(AgreementInfoWithdrawRequest request);
 
        //合同签署_7.15个人合同签署记录查询
        Task<Reply<AgreementSignRecordQryResponse>> QueryAgreementSignRecord(AgreementSignRecordQryRequest request);
 
        //策略产品_策略查询菜单权限_7.119
        Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu(StratetgyMallMenuRequest request);
 
        //策略产品_用户组账户(股东、资金)查询_7.120
        Task<Reply<UserGroupAccountQryResponse>> UserGroupAccountQry(UserGroupAccountQryRequest request);
 
        //策略产品_业务IP及端口查询_7.121
        Task<Reply<AlgoBusIpAddressQryResponse>> AlgoBusIpAddressQry(AlgoBusIpAddressQryRequest request);
 
        //策略产品_多账户委托数据存储_7.122
        Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataSet(MultiStrategyDataSetRequest request);
 
        //策略产品_多账户委托数据查询_7.123
        Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataQry(MultiStrategyDataQryRequest request);
 
        //策略产品_风险提示股票查询_7.127
        Task<Reply<RiskStockPromptInfoQryResponse>> RiskStockPromptInfoQry(RiskStockPromptInfoQryRequest request);
 
        //策略产品_证券账户心跳_7.128
        Task<Reply<SecuHeartbeatResponse>> SecuHeartbeat(SecuHeartbeatRequest request);
 
        //策略产品_业务资金账户心跳_7.129
        Task<Reply<BizSecuHeartbeatResponse>> BizSecuHeartbeat(BizSecuHeartbeatRequest request);
 
        //策略产品_策略订阅_7.130
        Task<Reply<StratetgySubscribeResponse>> StratetgySubscribe(StratetgySubscribeRequest request);
 
        //策略产品_策略收藏_7.131
        Task<Reply<StratetgyFavoriteResponse>> StratetgyFavorite(StratetgyFavoriteRequest request);
 
        //算法_查询业务客户账户所属系统号_7.132
        Task<Reply<QueryParttionIdResponse>> QueryParttionId(QueryParttionIdRequest request);
 
        //算法_查询股东号对应托管席位场所格式_7.133
        Task<Reply<QueryOpStationFormatResponse>> QueryOpStationFormat(QueryOpStationFormatRequest request);
 
        //交易_策略交易_策略信息查询_7.124
        Task<Reply<StrategyInfoQryResponse>> StrategyInfoQry(StrategyInfoQryRequest request);

        //交易_策略交易_方案单个委托单标的买入_7.143
        Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(StrategySchemeEntrustRequest request);

        //交易_策略交易_方案单个委托单标的历史成交查询_7.145
        Task<Reply<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetail(StrategySchemeDetailQryRequest request);

        //交易_策略交易_方案单个委托单标的撤单_7.150
        Task<Reply<StrategySchemeDetailWithdrawResponse>> StrategySchemeDetailWithdraw(StrategySchemeDetailWithdrawRequest request);

        //交易_日内交易策略_方案历史总收益统计查询_7.151
        Task<Reply<DayTradeStrategySchemeIncomeQryResponse>> QueryDayTradeStrategySchemeIncome(DayTradeStrategySchemeIncomeQryRequest request);

        //交易_日内交易策略_方案当前浮盈统计查询_7.152
        Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncome(DayTradeStrategyFloatIncomeQryRequest request);

        //交易_日内交易策略_方案监控风控参数查询_7.153
        Task<Reply<DayTradeStrategyRiskInfoQryResponse>> QueryDayTradeStrategyRiskInfo(DayTradeStrategyRiskInfoQryRequest request);

        //交易_日内交易策略_方案监控风控参数设置_7.154
        Task<Reply<DayTradeStrategyRiskSetResponse>> DayTradeStrategyRiskSet(DayTradeStrategyRiskSetRequest request);

        //交易_策略交易_可交易证券代码查询_7.157
        Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCode(QueryStrategyStockCodeRequest request);

        //交易_策略交易_信号监控查询_7.158
        Task<Reply<StrategySignalmngQryResponse>> StrategySignalMngQry(StrategySignalmngQryRequest request);

        //交易_策略交易_信号标的证券查询_7.159
        Task<Reply<StrategySignalStockQryResponse>> StrategySignalStockQry(StrategySignalStockQryRequest request);

        //交易_策略交易_智能方案查询_7.160
        Task<Reply<StrategySchemeInfoQryResponse>> QueryStrategySchemeInfo(StrategySchemeInfoQryRequest request);

        //交易_策略交易_方案暂停 7.162
        Task<Reply<StrategySchemePauseResponse>> StrategySchemePause(StrategySchemePauseRequest request);

        //交易_策略交易_方案启动 7.161
        Task<Reply<StrategySchemeBuildResponse>> StrategySchemeBuild(StrategySchemeBuildRequest request);

        //交易_策略交易_方案删除 7.165
        Task<Reply<StrategySchemeDeleteResponse>> StrategySchemeDelete(StrategySchemeDeleteRequest request);

        //交易_策略交易_方案撤单 7.166
        Task<Reply<StrategySchemeWithdrawResponse>> StrategySchemeWithdraw(StrategySchemeWithdrawRequest request);

        //交易_策略交易_方案暂停_单个委托单标的 7.168 
        Task<Reply<StrategySchemeDetailPauseResponse>> StrategySchemeDetailPause(StrategySchemeDetailPauseRequest request);

        //交易_策略交易_方案启动_单个委托单标的 7.167
        Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuild(StrategySchemeDetailBuildRequest request);

        // 交易_策略交易_方案历史浮盈统计查询 7.171
        Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryDayTradeStrategyHisFloatIncome(DayTradeStrategyHisFloatIncomeQryRequest request);

        // 交易_策略交易_方案委托查询 7.183
        Task<Reply<StrategySchemeEntrustQryResponse>> QueryStrategySchemeEntrust(StrategySchemeEntrustQryRequest request);

        // 交易_策略交易_方案成交查询 7.182
        Task<Reply<StrategySchemeDealQryResponse>> QueryStrategySchemeDeal(StrategySchemeDealQryRequest request);

        // 交易_策略交易_方案调参 7.164
        Task<Reply<StrategySchemeUpdateResponse>> StrategySchemeUpdate(StrategySchemeUpdateRequest request);
        /// <summary>
        /// Synchronous, with no Task: the byte array is passed in already received, and a
        /// SchemeEntrustReturn comes straight back. It is declared next to the strategy scheme
        /// methods and is not tied to any one request call.
        /// </summary>
        SchemeEntrustReturn OnSchemeEntrustReturn(byte[] data);
        /// <summary>
        /// Works like OnSchemeEntrustReturn but produces a SchemeDealReturn from the byte array.
        /// Callers pick this method or the entrust one according to which kind of record the bytes
        /// hold.
        /// </summary>
        SchemeDealReturn OnSchemeDealReturn(byte[] data);

        // 交易_策略交易_方案单个委托单标的买入_策略合规检查_7.184
        Task<Reply<StrategyStockCheckResponse>> StrategyStockCheck(StrategyStockCheckRequest request);

        // 字典查询_7.155
        Task<Reply<DictQryResponse>> QueryDict(DictQryRequest request);

        // 权益查询_7.156
        Task<Reply<ClientRightQryResponse>> QueryClientRight(ClientRightQryRequest request);

        // 新增权益配置_7.163
        Task<Reply<ClientRightAddResponse>> AddClientRight(ClientRightAddRequest request);

        // 风控设置查询_7.169
        Task<Reply<RiskSettingQryResponse>> QueryRiskSetting(RiskSettingQryRequest request);

        // 风险重点监控证券查询_7.170
        Task<Reply<RiskMonitorStockQryResponse>> QueryRiskMonitorStock(RiskMonitorStockQryRequest request);

        // 风控触发情况新增_7.172
        Task<Reply<RiskTriggerInfoSaveResponse>> SaveRiskTriggerInfo(RiskTriggerInfoSaveRequest request);

        // 风控触发情况查询_7.173
        Task<Reply<RiskTriggerInfoQryResponse>> QueryRiskTriggerInfo(RiskTriggerInfoQryRequest request);

        // 风控触发历史情况查询_7.176
        Task<Reply<RiskTriggerInfoQryResponse>> QueryHisRiskTriggerInfo(RiskTriggerInfoQryRequest request);

        // 投顾电子签约历史协议查询_7.178
        Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request);

        // 合规模板配置查询_7.180
        Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request);

        // 投顾产品客户电子协议签署_7.179
        Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request);
        #endregion


        #region 异步
        /// <summary>
        /// Unlike Entrust, this takes a caller-chosen requestId and returns a plain int instead of
        /// an awaitable Reply. The caller therefore gets no EntrustResponse from this call. The
        /// same region declares OnEntrustReturn and OnDealReturn, which turn byte arrays into
        /// entrust and deal records.
        /// </summary>
        int EntrustAsync(EntrustRequest request, int requestId);

        /// <summary>
        /// The int-returning counterpart of MarginEntrust. It uses the same MarginEntrustRequest,
        /// with an extra requestId supplied by the caller.
        /// </summary>
        int MarginEntrustAsync(MarginEntrustRequest request, int requestId);

        /// <summary>
        /// The int-returning counterpart of MarginWithdraw. It takes the same MarginWithdrawRequest
        /// plus a requestId, and returns no WithdrawResponse.
        /// </summary>
        int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId);

        /// <summary>
        /// The int-returning counterpart of MarginAssureCommit. It uses the same
        /// MarginAssureCommitRequest plus a caller-supplied requestId.
        /// </summary>
        int MarginAssureCommitAsync(MarginAssureCommitRequest request, int requestId);

        /// <summary>
        /// Takes the same EntrustRequest as EntrustAsync. As with HKEntrust against Entrust,
        /// choosing this method is what marks the order as a Hong Kong one; the request type
        /// carries no such mark.
        /// </summary>
        int HKEntrustAsync(EntrustRequest request, int requestId);

        /// <summary>
        /// The only member of the interface that takes an ETFApplyRequest. It has no Task-based
        /// counterpart here, so this int-returning form with a requestId is the only way to send
        /// that request.
        /// </summary>
        int ETFApplyAsync(ETFApplyRequest request, int requestId);
        /// <summary>
        /// Converts a raw byte array into a DealReturn record synchronously. It is declared among
        /// the int-returning order methods, which hand back no deal details themselves.
        /// </summary>
        DealReturn OnDealReturn(byte[] data);

        /// <summary>
        /// The entrust-record counterpart of OnDealReturn: it takes a byte array and returns an
        /// EntrustReturn synchronously, without awaiting anything.
        /// </summary>
        EntrustReturn OnEntrustReturn(byte[] data);
        #endregion

        // 查询ETF成分股明细成交 7.71
        Task<Reply<DealQryResponse>> QueryETFComponentCodeDeal(DealQryRequest request);

        // 约定申购预委托查询 7.75
        Task<Reply<PreSecuprtEntrustQryResponse>> QueryPreSecuprtEntrust(PreSecuprtEntrustQryRequest request);

        // 心跳机制 7.177
        Task<Reply<HeartBeatResponse>> HeartBeat(HeartBeatRequest request);

        // 账户及资金信息查询[VM]_7.148
        Task<Reply<AmAssetQryResponse>> QueryAmAsset(AmAssetQryRequest request);
 
        // 交易_策略交易_当前方案策略信号查询 7.181
        Task<Reply<StratetgySignalResponse>> QueryStrategySignal(StratetgySignalRequest request);

        // 签署风险协议/签署协议查询请求_7.186
        Task<Reply<RiskAgreementCheckResponse>> RiskAgreementCheck(RiskAgreementCheckRequest request);

        // 协议文件路径获取请求_7.187
        Task<Reply<RiskAgreementFileGetResponse>> RiskAgreementFileGet(RiskAgreementFileGetRequest request);

        // 根据签署流水记录风险协议签署信息_7.188
        Task<Reply<RecordRiskAgreementSignFlowResponse>> RecordRiskAgreementSignFlow(RecordRiskAgreementSignFlowRequest request);

        // 根据签章编码记录风险协议签署信息_7.189
        Task<Reply<RecordRiskAgreementSignBySignNoResponse>> RecordRiskAgreementSignBySignNo(RecordRiskAgreementSignBySignNoRequest request);

        // 基金协议文件路径获取请求_7.198
        Task<Reply<RiskAgreementFileGetResponse>> FundAgreementFileGet(RiskAgreementFileGetRequest request);

        // 限额内转账查询
        Task<Reply<TransferCapitalQryResponse>> QueryTransferCapital(TransferCapitalQryRequest request);

        // 限额内转账设置_7.200
        Task<Reply<TransferCapitalUpdateResponse>> UpdateTransferCapital(TransferCapitalUpdateRequest request);

        // 业务操作菜单上送_7.201
        Task<Reply<UploadMenuOperationResponse>> UploadMenuOperation(UploadMenuOperationRequest request);

        // The stock, bond and refinancing orders and queries that the order panels call through the user's API
        Task<Reply<EntrustResponse>> SecuBprBpnEntrust(SecuBprEntrustRequest request);
        /// <summary>
        /// Shares EntrustRequest and EntrustResponse with Entrust, so third board orders are built
        /// with the ordinary order request type.
        /// </summary>
        Task<Reply<EntrustResponse>> ThirdBoardEntrust(EntrustRequest request);
        /// <summary>
        /// Returns ThirdBoardNewShareInfoResponse from a dedicated request type. It is the only
        /// query here tied by name to ThirdBoardEntrust.
        /// </summary>
        Task<Reply<ThirdBoardNewShareInfoResponse>> QueryThirdBoardNewShareInfo(ThirdBoardNewShareInfoRequest request);
        /// <summary>
        /// Its request type is a distinct class named SecuBprEntrustQyrRequest, not the
        /// SecuBprEntrustRequest used by SecuBprBpnEntrust. Callers cannot reuse the order request
        /// for this query.
        /// </summary>
        Task<Reply<SecuBprEntrustQyrResponse>> QuerySecuBprEntrust(SecuBprEntrustQyrRequest request);
        /// <summary>
        /// Uses its own IncomeEntrustRequest but replies with the shared EntrustResponse, like most
        /// order methods in this interface. Code that handles EntrustResponse can therefore process
        /// its result.
        /// </summary>
        Task<Reply<EntrustResponse>> IncomeEntrust(IncomeEntrustRequest request);
        /// <summary>
        /// One of the Extfin group. Each member of that group has its own request and response
        /// types rather than the shared EntrustResponse.
        /// </summary>
        Task<Reply<ExtfinContractQyrResponse>> QueryExtfinContract(ExtfinContractQyrRequest request);
        /// <summary>
        /// Another Extfin query, with its own ExtfinCbsBprBptQyrRequest and response. Its reply
        /// types are separate from those of ExtfinContract.
        /// </summary>
        Task<Reply<ExtfinCbsBprBptQyrResponse>> QueryExtfinCbsBprBpt(ExtfinCbsBprBptQyrRequest request);
        /// <summary>
        /// Sends an ExtfinCbsEntrustRequest. Its reply type is the specific
        /// ExtfinCbsEntrustResponse, not the shared EntrustResponse.
        /// </summary>
        Task<Reply<ExtfinCbsEntrustResponse>> ExtfinCbsEntrust(ExtfinCbsEntrustRequest request);
        /// <summary>
        /// A further Extfin order form, with its own ExtfinCbsBprBpuEntrustRequest and response
        /// types. Results are not merged with the other Extfin orders' reply types.
        /// </summary>
        Task<Reply<ExtfinCbsBprBpuEntrustResponse>> ExtfinCbsBprBpuEntrust(ExtfinCbsBprBpuEntrustRequest request);
        /// <summary>
        /// The last Extfin order method. It takes ExtfinBprEntrustRequest and returns
        /// ExtfinBprEntrustResponse.
        /// </summary>
        Task<Reply<ExtfinBprEntrustResponse>> ExtfinBprEntrust(ExtfinBprEntrustRequest request);
        /// <summary>
        /// Returns a BondTradeCancelResponse rather than the WithdrawResponse used by
        /// MarginWithdraw, so cancel results for bond trades are read through their own type.
        /// </summary>
        Task<Reply<BondTradeCancelResponse>> BondTradeCancelEntrust(BondTradeCancelRequest request);
        /// <summary>
        /// A bond trade query with its own BondTradeBtjrealtimeQryRequest and response. It sits
        /// apart from BondTradeEntrustQry and BondTradeBtTransInfoQry declared in the bond region.
        /// </summary>
        Task<Reply<BondTradeBtjrealtimeQryResponse>> BondTradeBtjrealtimeQry(BondTradeBtjrealtimeQryRequest request);
        /// <summary>
        /// Queries refinancing apply contracts through RefApplyCompactQryRequest. It is declared
        /// alongside QueryRefApplyEntrust and the RefApplyExt methods.
        /// </summary>
        Task<Reply<RefApplyCompactQryResponse>> QueryRefApplyCompact(RefApplyCompactQryRequest request);
        /// <summary>The refinancing applies reported (040's apply screen's report tab).</summary>
        Task<Reply<RefApplyEntrustQryResponse>> QueryRefApplyEntrust(RefApplyEntrustQryRequest request);
        /// <summary>
        /// Has exactly the same request and response types as RefApplyExt declared below it. Either
        /// can be called with one RefApplyExtRequest, and both results are read the same way.
        /// </summary>
        Task<Reply<RefApplyExtResponse>> RefRefApplyExt(RefApplyExtRequest request);
        /// <summary>The apply contract's extension, sent with the contract's number and read back with the extension's.</summary>
        Task<Reply<RefApplyExtResponse>> RefApplyExt(RefApplyExtRequest request);
        /// <summary>
        /// A refinancing query for lend contracts. It uses its own RefLendCompactQryRequest and
        /// response, separate from the apply contract query.
        /// </summary>
        Task<Reply<RefLendCompactQryResponse>> QueryRefLendCompact(RefLendCompactQryRequest request);
        /// <summary>
        /// Takes a RefExtConfirmRequest and replies with RefExtConfirmResponse. Its reply type is
        /// distinct from RefApplyExtResponse.
        /// </summary>
        Task<Reply<RefExtConfirmResponse>> RefExtConfirm(RefExtConfirmRequest request);
        /// <summary>
        /// A refinancing operation with its own RefAdvanceReportRequest and
        /// RefAdvanceReportResponse types.
        /// </summary>
        Task<Reply<RefAdvanceReportResponse>> RefAdvanceReport(RefAdvanceReportRequest request);
        /// <summary>
        /// Plural name, but it follows the same single-call pattern: one QuerySchemeInfoRequest in,
        /// one Reply out.
        /// </summary>
        Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(QuerySchemeInfoRequest request);
        /// <summary>
        /// Queries algorithm orders with one QueryAlgoEntrustRequest and awaits a single
        /// QueryAlgoEntrustResponse.
        /// </summary>
        Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrusts(QueryAlgoEntrustRequest request);
        /// <summary>
        /// The deal-side companion of QueryAlgoEntrusts, with QueryAlgoDealRequest and
        /// QueryAlgoDealResponse.
        /// </summary>
        Task<Reply<QueryAlgoDealResponse>> QueryAlgoDeals(QueryAlgoDealRequest request);
        /// <summary>
        /// Queries refinancing orders. Its request type, RefEntrustQryRequest, is separate from the
        /// one used by QueryRefApplyEntrust.
        /// </summary>
        Task<Reply<RefEntrustQryResponse>> QueryRefEntrust(RefEntrustQryRequest request);
        /// <summary>
        /// Returns QuerySchemeInsInfoResponse. It is declared beside QuerySchemeInfos but uses its
        /// own request and reply types.
        /// </summary>
        Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfos(QuerySchemeInsInfoRequest request);
        /// <summary>
        /// Withdraws algorithm orders and returns AlgoEntrustWithdrawResponse, not the
        /// WithdrawResponse of margin withdrawals.
        /// </summary>
        Task<Reply<AlgoEntrustWithdrawResponse>> AlgoEntrustWithdraw(AlgoEntrustWithdrawRequest request);
        /// <summary>
        /// Takes a SchemeForceCancelRequest. It is separate from StrategySchemeWithdraw, which uses
        /// its own request and response types.
        /// </summary>
        Task<Reply<SchemeForceCancelResponse>> SchemeForceCancel(SchemeForceCancelRequest request);
        /// <summary>
        /// One method covers both recover and pause through SchemeRecoverOrPauseRequest. By
        /// contrast, StrategySchemeBuild and StrategySchemePause are split into two methods.
        /// </summary>
        Task<Reply<SchemeRecoverOrPauseResponse>> SchemeRecoverOrPause(SchemeRecoverOrPauseRequest request);
        /// <summary>
        /// Despite the Async suffix, this returns an awaitable Task of Reply like the
        /// request/response methods. It does not follow the int-and-requestId form of the methods
        /// in the asynchronous region.
        /// </summary>
        Task<Reply<IncomeEnableBuyResponse>> IncomeEnableBuyAsync(IncomeEnableBuyRequest request);
    }
}
