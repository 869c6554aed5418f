using System;
using System.Collections.Generic;

namespace SELLAFEN
{
    public delegate void SecuEntrustReturnEventHandler(StockEntrustQueryResponse entrust);

    public delegate void SecuErrorEventHandler(StockErrorResponse error);

    public delegate void FutuEntrustReturnEventHandler(FutureEntrustQueryResponse entrust);

    public delegate void OptionEntrustReturnEventHandler(OptionEntrustItem entrust);

    /// <summary>
    /// The data service that the host program hands to the SELLAFEN modules: orders, queries and
    /// order reports of the stock, futures and option accounts, and the store of saved settings.
    /// </summary>
    public interface IDataApi
    {
        event ControlCloseHandler ControlClosed;

        event SecuEntrustReturnEventHandler SecuEntrustReturn;

        event SecuErrorEventHandler SecuErrorResponse;

        event FutuEntrustReturnEventHandler FutuEntrustReturn;

        event OptionEntrustReturnEventHandler OptionEntrustReturn;

        DateTime GetTradeServiceTime();

        DateTime GetQuoteServiceTime();

        void Save(string AccountID, string ModelName, string Name, string objectJson);

        T Load<T>(string AccountID, string ModelName, string Name) where T : class;

        bool CheckAccount(OptionGroupAccountType type, bool needLogin = true);

        List<ContractCodeQueryResponse> QueryAllContractCode();

        List<ContractCodeQueryResponse> QueryContractCode();

        List<ContractTypeQueryResponse> QueryIndexType();

        List<ContractCodeQueryResponse> QueryCommodityFuturesContract();

        FutureQryBalanceResponse QueryFutureBalance(string account);

        List<FutureHoldInfoQueryResponse> QueryFutureHold(string account);

        List<FutureEntrustQueryResponse> QueryFutureEntrust(string account);

        List<FutureHistEntrustQueryResponse> QueryHistFutureEntrust(int start, int end);

        FutureEntrustQueryResponse QueryFutureEntrustByEntrustNo(FutureQryEntrustRequest query);

        FutureEntrustResponse FutureEntrust(FutureEntrustRequest entrust);

        FutureWithdrawResponse FutureWithdrawEntrust(FutureWithdrawRequset withdraw);

        List<OptionCodeItem> QueryOptionCodes();

        OptionAssetItem QueryOptionAsset(string account);

        List<OptionHoldItem> QueryOptionHolds(string account);

        List<OptionEntrustItem> QueryOptionEntrusts(string account);

        StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest entrust);

        StockOptionWithDrawResponse StockOptionWithdrawEntrust(StockOptionWithdrawRequest withdraw);

        StockCoveredLockResponse StockCoveredLock(StockCoveredLockRequest cover);

        StockCoveredAvalibleAmountQueryResponse StockCoveredAvalibleAmountQuery(StockCoveredAvalibleAmountQueryRequest query);

        OptionEnableAmountResponse OptionEnableAmountQuery(OptionEnableAmountRequest query);

        List<OptionExeassignResponse> QueryOptionExeassigns(string account);

        StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(int entrustNo);

        ETFApplyResonse ETFApply(ETFApplyRequest apply);

        ETFRedeemResponse ETFRedeem(ETFRedeemRequest redeem);

        List<ETFCodeQueryResponse> QueryETFCode();

        List<ETFDetailInfoResponse> QueryEtfDetail(ETFDetailInfoRequest etf);

        List<StockEntrustQueryResponse> QueryStockEntrust(string account);

        List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start, int end, string account);

        List<StockEntrustQueryResponse> QueryStockEntrustByBatchNo(int? batchNo = null, string entrustNo = null);

        List<StockHoldInfoQueryResponse> QueryStockHold(string account);

        StockEntrustResponse StockEntrust(StockEntrustRequest entrust);

        ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo);

        StockWithdrawResponse StockWithdrawEntrust(StockWithdrawEntrustRequest withdraw);

        ComStockWithdrawResponse ComStockWithdrawEntrust(List<StockWithdrawEntrustRequest> withdraws);

        StockQryBalanceResponse QueryStockBalance(string account);

        List<StockEntrustQueryResponse> QueryStockDeal(string entrustNo);

        int StockEntrustAsync(StockEntrustRequest entrust);

        int StockWithdrawAsync(string entrustNo);
    }

    /// <summary>Told of every order report that the data center receives.</summary>
    public interface IUpdateResponse
    {
        void UpdateResponse(QueryResponse response);
    }
}
