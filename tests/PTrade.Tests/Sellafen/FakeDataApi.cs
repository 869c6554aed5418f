using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SELLAFEN;

namespace PTrade.Tests.Sellafen
{
    /// <summary>A data service for the tests: it keeps saved settings in memory, raises the reports the test hands it and records the stock orders and withdrawals it is sent, answering orders with StockAnswer.</summary>
    internal class FakeDataApi : IDataApi
    {
        private readonly Dictionary<string, string> store = new Dictionary<string, string>();

        public event ControlCloseHandler ControlClosed;
        public event SecuEntrustReturnEventHandler SecuEntrustReturn;
        public event SecuErrorEventHandler SecuErrorResponse;
        public event FutuEntrustReturnEventHandler FutuEntrustReturn;
        public event OptionEntrustReturnEventHandler OptionEntrustReturn;

        public void RaiseSecu(StockEntrustQueryResponse response) => SecuEntrustReturn?.Invoke(response);

        public readonly List<StockEntrustRequest> StockOrders = new List<StockEntrustRequest>();
        public readonly List<StockWithdrawEntrustRequest> StockWithdrawals = new List<StockWithdrawEntrustRequest>();
        public Func<StockEntrustRequest, StockEntrustResponse> StockAnswer = r => new StockEntrustResponse { StockCode = r.StockCode, EntrustNo = "9", EntrustAmount = r.EntrustAmount, EntrustBS = r.EntrustBS };

        public void Save(string AccountID, string ModelName, string Name, string objectJson) => store[AccountID + "/" + ModelName + "/" + Name] = objectJson;

        public T Load<T>(string AccountID, string ModelName, string Name) where T : class
        {
            string json;
            return store.TryGetValue(AccountID + "/" + ModelName + "/" + Name, out json)
                ? JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects })
                : null;
        }

        public DateTime GetTradeServiceTime() => throw new NotSupportedException();
        public DateTime GetQuoteServiceTime() => throw new NotSupportedException();
        public bool CheckAccount(OptionGroupAccountType type, bool needLogin = true) => throw new NotSupportedException();
        public List<ContractCodeQueryResponse> QueryAllContractCode() => throw new NotSupportedException();
        public List<ContractCodeQueryResponse> QueryContractCode() => throw new NotSupportedException();
        public List<ContractTypeQueryResponse> QueryIndexType() => throw new NotSupportedException();
        public List<ContractCodeQueryResponse> QueryCommodityFuturesContract() => throw new NotSupportedException();
        public FutureQryBalanceResponse QueryFutureBalance(string account) => throw new NotSupportedException();
        public List<FutureHoldInfoQueryResponse> QueryFutureHold(string account) => throw new NotSupportedException();
        public List<FutureEntrustQueryResponse> QueryFutureEntrust(string account) => throw new NotSupportedException();
        public List<FutureHistEntrustQueryResponse> QueryHistFutureEntrust(int start, int end) => throw new NotSupportedException();
        public FutureEntrustQueryResponse QueryFutureEntrustByEntrustNo(FutureQryEntrustRequest query) => throw new NotSupportedException();
        public FutureEntrustResponse FutureEntrust(FutureEntrustRequest entrust) => throw new NotSupportedException();
        public FutureWithdrawResponse FutureWithdrawEntrust(FutureWithdrawRequset withdraw) => throw new NotSupportedException();
        public List<OptionCodeItem> QueryOptionCodes() => throw new NotSupportedException();
        public OptionAssetItem QueryOptionAsset(string account) => throw new NotSupportedException();
        public List<OptionHoldItem> QueryOptionHolds(string account) => throw new NotSupportedException();
        public List<OptionEntrustItem> QueryOptionEntrusts(string account) => throw new NotSupportedException();
        public StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest entrust) => throw new NotSupportedException();
        public StockOptionWithDrawResponse StockOptionWithdrawEntrust(StockOptionWithdrawRequest withdraw) => throw new NotSupportedException();
        public StockCoveredLockResponse StockCoveredLock(StockCoveredLockRequest cover) => throw new NotSupportedException();
        public StockCoveredAvalibleAmountQueryResponse StockCoveredAvalibleAmountQuery(StockCoveredAvalibleAmountQueryRequest query) => throw new NotSupportedException();
        public OptionEnableAmountResponse OptionEnableAmountQuery(OptionEnableAmountRequest query) => throw new NotSupportedException();
        public List<OptionExeassignResponse> QueryOptionExeassigns(string account) => throw new NotSupportedException();
        public StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(int entrustNo) => throw new NotSupportedException();
        public ETFApplyResonse ETFApply(ETFApplyRequest apply) => throw new NotSupportedException();
        public ETFRedeemResponse ETFRedeem(ETFRedeemRequest redeem) => throw new NotSupportedException();
        public List<ETFCodeQueryResponse> QueryETFCode() => throw new NotSupportedException();
        public List<ETFDetailInfoResponse> QueryEtfDetail(ETFDetailInfoRequest etf) => throw new NotSupportedException();
        public List<StockEntrustQueryResponse> QueryStockEntrust(string account) => throw new NotSupportedException();
        public List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start, int end, string account) => throw new NotSupportedException();
        public List<StockEntrustQueryResponse> QueryStockEntrustByBatchNo(int? batchNo = null, string entrustNo = null) => throw new NotSupportedException();
        public List<StockHoldInfoQueryResponse> QueryStockHold(string account) => throw new NotSupportedException();
        public StockEntrustResponse StockEntrust(StockEntrustRequest entrust)
        {
            StockOrders.Add(entrust);
            return StockAnswer(entrust);
        }
        public ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo) => throw new NotSupportedException();
        public StockWithdrawResponse StockWithdrawEntrust(StockWithdrawEntrustRequest withdraw)
        {
            StockWithdrawals.Add(withdraw);
            return new StockWithdrawResponse { EntrustNo = withdraw.EntrustNo };
        }
        public ComStockWithdrawResponse ComStockWithdrawEntrust(List<StockWithdrawEntrustRequest> withdraws) => throw new NotSupportedException();
        public StockQryBalanceResponse QueryStockBalance(string account) => throw new NotSupportedException();
        public List<StockEntrustQueryResponse> QueryStockDeal(string entrustNo) => throw new NotSupportedException();
        public int StockEntrustAsync(StockEntrustRequest entrust) => throw new NotSupportedException();
        public int StockWithdrawAsync(string entrustNo) => throw new NotSupportedException();
    }
}
