/*
 * Declares the brokerage-specific trading contract that trade screens and query panels call for
 * security lookups, buyable and sellable amounts, query filters, and fund, bond, margin, option
 * and futures operations. Results come back as Reply-wrapped responses, nullable amounts, plain
 * lists or plain flags. Many members return a Predicate<object>, which has the same type as
 * IQueryPlugin.Filter, so an implementation can decide which entrust or deal rows a panel keeps.
 * Entrust and deal filters are declared in pairs for ETF redemption, SHLOF, open fund, money
 * market fund and multi-account open fund.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core {
    /// <summary>
    /// Members returning Task are awaited by callers. Members returning a value, flag or predicate
    /// directly can be used where awaiting is not possible, such as when building a filter.
    /// </summary>
    public interface ICompany {
        /// <summary>
        /// The result is wrapped in Reply, so callers check the reply before reading the
        /// InputConfirmResponse. That response is an argument to GetEnableSellAmount,
        /// GetImpawnEnableAmount and GetMarginEnableSellAmount, so this lookup has to finish before
        /// any of them can run.
        /// </summary>
        Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request);    //查询
        /// <summary>
        /// The amount is an int?, so null is a possible result and callers need a fallback before
        /// using it. SetDefaultEntrustAmount accepts the nullable value for that purpose.
        /// </summary>
        Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp); //查询卖出的合约单位、交易单位、可卖股份
        /// <summary>
        /// Takes the nullable amount from an enable-amount query plus a default, and the return
        /// type is a plain int. An implementation therefore has to produce a concrete number even
        /// when enableAmount is null.
        /// </summary>
        int SetDefaultEntrustAmount(int? enableAmount, int defaultAmount);
        Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request);
        bool GetIsSupportBuyRepo();
        char GetReverseAmountQueryBs(char entrustBs);
        /// <summary>
        /// Takes the same two responses as GetNewStockUseableAmount, so one NewStockQryResponse and
        /// PurchaseQuotaQryResponse pair fetched once can feed both calculations.
        /// </summary>
        int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo);//计算查询新股认购代码的认购数量
        int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo);//获取认购时的可认购股份
        string GetETFRedemptionEntrustProp(EntrustMode entrustMode);//查询时ETF赎回合约转为委托参数
        System.Predicate<object> GetETFRedemptionEntrustQueryFilter();
        System.Predicate<object> GetETFRedemptionDealQueryFilter();
        Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request);
        /// <summary>
        /// Takes a filter instead of a request, so the caller decides which rows are kept. The
        /// result is a plain list, not a Reply.
        /// </summary>
        Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(System.Predicate<object> filter);
        Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp);
        int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs);
        Task<Reply<EnableBuyQryResponse>> GetHKEnableBuyQuery(EnableBuyQryRequest request);
        Task<Reply<CapitalQryResponse>> QueryHKCapital();
        double GetHKEntrustPriceInterval(List<HKPriceQryResponse> hkPriceInfos, double entrustPrice);
        bool IsEnableHKPriceQueryFilter();
        string GetPositionStockType(PositionQryResponse positionInfo);//查询持仓时股票类型
        Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest); //查询质押品的合约单位、交易单位、可买股份、可卖股份
        Task<Reply<SecuprtHisEntrustQryResponse>> GetLOFFundHisEntrustInfos(SecuprtHisEntrustQryRequest request);
        /// <summary>
        /// The history queries here and for futures take the SecuUser explicitly, so the caller
        /// chooses whose history is queried.
        /// </summary>
        Task<Reply<HisEntrustQryResponse>> QuerySecuHisEntrust(HisEntrustQryRequest request, SecuUser secuUser);//券商历史委托主动查询
        Task<Reply<HisDealQryResponse>> QuerySecuHisDeal(HisDealQryRequest request, SecuUser secuUser);//券商历史成交主动查询
        Task<double?> GetBankTransferFetchBalance(User user);
        Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp);
        System.Predicate<object> GetSHLOFEntrustQueryFilter();
        System.Predicate<object> GetSHLOFDealQueryFilter();
        System.Predicate<object> GetOpenFundEntrustQueryFilter();
        System.Predicate<object> GetMoneyMarketFundEntrustQueryFilter();
        System.Predicate<object> GetOpenFundDealQueryFilter();
        System.Predicate<object> GetMoneyMarketFundDealQueryFilter();
        bool IsAutoQueryBondConsultReport();
        bool CheckQueryBondConsultReport(string traderId, string cbpConferId, string stockCode);
        bool CheckCbpConferId(string oppoBondInvestorType, string bbpConferId);
        List<ExtuserBondTraderQryResponse> GetThisSideBondTraders();
        Task<List<BondTradeEntrustQryResponse>> GetBondTradeEntrustInfos(string entrustProp);
        Task<List<SecuprtDealQryResponse>> GetBondTradeDealInfos(string entrustProp);
        Task<List<BondTradeBtTransInfoQryResponse>> GetBondTradeBtTransInfos(BondTradeBtTransInfoQryRequest request);
        Task<Reply> SecuprtWithdraw(string entrustNo, string entrustProp, string exchangeType);
        bool IsSupportNewBond();
        Task<Reply<NewStockQryResponse>> QueryNewBond(NewStockQryRequest request);
        Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request);
        /// <summary>
        /// The comb queries take typed predicates over EntrustQryResponse and DealQryResponse.
        /// QuerySecuprtEntrust and QuerySecuprtDeal take Predicate&lt;object&gt;, so only those two
        /// accept a filter returned by the Get...QueryFilter members.
        /// </summary>
        Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(System.Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest);
        Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(System.Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest);
        Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(System.Predicate<object> filter, SecuprtEntrustQryRequest request);
        Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(System.Predicate<object> filter, SecuprtDealQryRequest request);
        Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request);
        Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request);
        Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request);
        Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(string accountcode = "");
        /// <summary>
        /// Takes the caller's current compact rows and returns a list of the same element type, so
        /// the result can replace the input in the caller's collection.
        /// </summary>
        Task<List<MarginCompactQryResponse>> GetMarginCompactInfos(List<MarginCompactQryResponse> beltInfos);
        Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType); //查询卖出的合约单位、交易单位、可卖股份
        Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request,
            SecuUser secuUser, string secuStockAccount);//保证金账户可用金额查询
        Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request);
        Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(System.Predicate<object> filter, string enEntrustProp); //新增查询信用AH股委托，略过逆回购 enEntrustProp
        Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(System.Predicate<object> filter);
        bool GetIsSupportRepayBelt(string repayBeltMode);
        string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser);
        List<MarginEnSloSecuResponse> GetMarginEnSloSecuInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos);
        List<MarginCompactApplyQryResponse> GetMarginApplyContractInfos(List<MarginCompactApplyQryResponse> applyContractInfos);
        string GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo);
        Task<Reply<EnableBuyQryResponse>> QueryMarginMaxEntrustAmount(SecuMaxBuyQryRequest request);
        Task<List<MarginEnSloSecuResponse>> GetMarginEnSloSecuCashGroupInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos);
        Task<Reply<CapitalQryResponse>> QueryMarginUFTCapital();
        Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request);
        int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId);
        /// <summary>
        /// Receives the available plugins in a string-keyed dictionary and returns a list, so the
        /// implementation chooses which of them appear and in what order.
        /// </summary>
        List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics);
        /// <summary>
        /// The query plugins are passed in rather than created here, so the returned list can only
        /// be built from the supplied panels.
        /// </summary>
        List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum, IQueryPlugin QuerySignNumber, IQueryPlugin QueryNewShareGet);
        Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice);
        Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest); //查询基金赎回、拆分、合并的可赎回份额、可拆分/合并份额
        System.Predicate<object> GetMulAccountOpenFundEntrustQueryFilter();
        System.Predicate<object> GetMulAccountOpenFundDealQueryFilter();
        /// <summary>
        /// QuerySwapStockEntrust and QuerySwapStockDeal default to null, so callers without those
        /// panels can omit them and implementations must handle null for both.
        /// </summary>
        List<IQueryPlugin> GetAlgorithmQueryPlugins(IQueryPlugin QueryStockEntrust, IQueryPlugin QueryCrdtEntrust, IQueryPlugin QueryOptiEntrust, IQueryPlugin QuerySwapStockEntrust = null, IQueryPlugin QuerySwapStockDeal = null); //获取算法查询插件
        Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType);
        bool IsVaildToolCode(string exchangeType); //判断所录入的产品代码是否属于工具界面的查询范围
        /// <summary>
        /// Returns void and receives the caller's collection, so any plugins it contributes reach
        /// the caller only through that collection.
        /// </summary>
        void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins); //获取重要股东减持交易相关的查询插件

        #region 股票期权
        bool IsCheckOptionExercisePrice(); //检查行权价
        Task<Reply<OptionEntrustResponse>> OptionExerciseEntrust(OptionEntrustRequest request);
        string GetOptionFundAccount(); //获取期权资金账户-普通
        string GetOptionFundAccountOpt(); //获取期权资金账户-优先
        List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> CoveredDetailResult); //合并资金信息返回给持仓查询
        /// <summary>
        /// This member and the two after it take the same OptionPositionClickMessage, so one
        /// clicked position row supplies the quote code, contract code and name through separate
        /// calls.
        /// </summary>
        QuoteCode GetOptionQuoteCode(OptionPositionClickMessage optionPositionMsg); //持仓双击获取期权合约代码
        string GetOptionContractCode(OptionPositionClickMessage optionPositionMsg); //持仓双击获取期权合约代码
        string GetOptionCodeName(OptionPositionClickMessage optionPositionMsg); //持仓双击获取期权合约名称
        Task<Reply<OptionWithdrawResponse>> GetOptionWithdraw(OptionWithdrawRequest optionWithdrawRequest);
        double GetExercisePrice(OptionQryPositionResponse positionItem);
        Task<Reply> QueryOptionEnableAmount(OptionQryEnAmountRequest request); //可行权数量查询
        Task<Reply> QueryOptionCoveredAmount(OptionQryCoveredRequest request); //可备兑数量查询
        double GetOptionEntrustPriceInterval(List<OptionQryOptionCodeResponse> optionCodes, string stockCode, string exchangeType); //期权委托价格加减档
        Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request);
        Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request);
        Task<Reply> QueryOpitonCombExerciseFlow();
        #endregion

        char GetFutuWithdrawStatus(FutuQryEntrustResponse withItem, char responseEntrustStatus);//获取委托批次状态

        /// <summary>
        /// Unlike GetSHLOFEnableBalance and GetBankTransferFetchBalance, which return
        /// Task&lt;double?&gt;, this returns a double synchronously, so it has no null result and
        /// cannot be awaited.
        /// </summary>
        double GetFutuEnableBalance(SecuUser secuUser);//发起资金查询

        Task<Reply<FutuQryHisEntrustResponse>> QueryFutuHisEntrust(FutuQryHisEntrustRequest request, SecuUser secuUser);//券商历史委托主动查询

        Task<Reply<FutuQryHisDealResponse>> QueryFutuHisDeal(FutuQryHisDealRequest request, SecuUser secuUser);//券商历史成交主动查询

        string GetFutuPositionExchangeType(FutuQryHoldResponse positionInfo);//查询持仓时获取持仓接口exchangeType

    }
}
