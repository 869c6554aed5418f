using System;
using System.Collections.Generic;

namespace SELLAFEN
{
    /// <summary>Base of the order requests that the modules hand to the data center.</summary>
    public class Request
    {
    }

    /// <summary>Report of an order: its account, number, side, state and amounts.</summary>
    public class QueryResponse : Response
    {
        public string AccountID { get; set; }

        public string EntrustNo { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public EntrustStatus EntrustStatus { get; set; }

        public int EntrustAmount { get; set; }

        public double EntrustPrice { get; set; }

        public int BusinessAmount { get; set; }

        public double BusinessPrice { get; set; }

        public double BusinessBalance { get; set; }

        /// <summary>Whether the order's open rest was withdrawn or refused.</summary>
        public bool IsWithdrawn
        {
            get
            {
                return EntrustStatus == EntrustStatus.EntrustState_nt_cancel || EntrustStatus == EntrustStatus.EntrustState_nt_part_cancel
                    || EntrustStatus == EntrustStatus.EntrustState_nt_invalid;
            }
        }

        /// <summary>Whether the order can change no more.</summary>
        public bool IsFinished
        {
            get { return IsWithdrawn || EntrustStatus == EntrustStatus.EntrustState_nt_success; }
        }

        /// <summary>The key the order's reports are kept and subscribed under.</summary>
        public virtual string GetEntrustKey()
        {
            return EntrustNo;
        }
    }

    /// <summary>Report of a stock order.</summary>
    public class StockEntrustQueryResponse : QueryResponse
    {
        public StockEntrustQueryResponse Clone()
        {
            return (StockEntrustQueryResponse)MemberwiseClone();
        }

        public override string GetEntrustKey()
        {
            return StockCode + EntrustNo;
        }

        public int BatchNo { get; set; }

        public string StockCode { get; set; }

        public string CancelInfo { get; set; }

        public int RequestId { get; set; }

        public string MarketCode { get; set; }

        public string StockName { get; set; }

        public string StockHolder { get; set; }

        public int EntrustTime { get; set; }

        public string ExchangeType { get; set; }

        public int WithdrawAmount { get; set; }

        public string EntrustProp { get; set; }

        public string FutuError { get; set; }

        public double CostPrice { get; set; }

        public int ReportTime { get; set; }

        public int EntrustDate { get; set; }

        public string DealNo { get; set; }

        public string DealBs { get; set; }

        public int BusinessTime { get; set; }

        public ErrorFlagEnum ErrorFlag { get; set; }

        public int InitDate { get; set; }
    }

    /// <summary>Report of a futures order.</summary>
    public class FutureEntrustQueryResponse : QueryResponse
    {
        public FutureEntrustQueryResponse Clone()
        {
            return (FutureEntrustQueryResponse)MemberwiseClone();
        }

        public override string GetEntrustKey()
        {
            return ArbitrageHelper.FutureKey(FrontId, SessionId, OrderRef);
        }

        public char EntrustSubmitStatus { get; set; }

        public int SessionId { get; set; }

        public int FrontId { get; set; }

        public string OrderRef { get; set; }

        public string ContractCode { get; set; }

        public FuturesDirection FuturesDirection { get; set; }

        public string EntrustTime { get; set; }

        public string ExchangeType { get; set; }

        public string CancleInfo { get; set; }

        public int EntrustDate { get; set; }
    }

    /// <summary>A stock order of an earlier day.</summary>
    public class StockHistEntrustQueryResponse : StockEntrustQueryResponse
    {
        public EntrustBS EntrustBs { get; set; }

        public HistEntrustStatus HisEntrustStatus { get; set; }
    }

    /// <summary>A futures order of an earlier day.</summary>
    public class FutureHistEntrustQueryResponse : FutureEntrustQueryResponse
    {

    }

    /// <summary>A stock order to place.</summary>
    public class StockEntrustRequest : Request
    {
        public int EntrustAmount { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public double EntrustPrice { get; set; }

        public string EntrustProp { get; set; }

        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public string ModelID { get; set; }

        public int BatchNo { get; set; }

        public double LimitPrice { get; set; }

        public string StockName { get; set; }

        public string Account { get; set; }
    }

    /// <summary>A futures order to place.</summary>
    public class FutureEntrustRequest : Request
    {
        public int EntrustAmount { get; set; }

        public string ContractCode { get; set; }

        public string ModelID { get; set; }

        public string ExchangeType { get; set; }

        public double EntrustPrice { get; set; }

        public FuturesDirection FuturesDirection { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public string Account { get; set; }

        public string PositionEffect { get; set; }

        public string AskType { get; set; }
    }

    /// <summary>Answer to a stock order.</summary>
    public class StockEntrustResponse : Response
    {
        public string GetEntrustKey()
        {
            return StockCode + EntrustNo;
        }

        public string EntrustNo { get; set; }

        public string StockCode { get; set; }

        public int EntrustAmount { get; set; }

        public int BatchNo { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public int EntrustTime { get; set; }

        public string AccountID { get; set; }

        public int EntrustDate { get; set; }
    }

    /// <summary>Answer to a futures order.</summary>
    public class FutureEntrustResponse : Response
    {
        public string GetEntrustKey()
        {
            return ArbitrageHelper.FutureKey(FrontId, SessionId, OrderRef);
        }

        public EntrustStatus EntrustStatus { get; set; }

        public int FrontId { get; set; }

        public int SessionId { get; set; }

        public string OrderRef { get; set; }

        public char EntrustSubmitStatus { get; set; }

        public string CancleInfo { get; set; }

        public string AccountID { get; set; }

        public string ExchangeType { get; set; }

        public string ContractCode { get; set; }

        public string EntrustNo { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public FuturesDirection FuturesDirection { get; set; }

        public int EntrustAmount { get; set; }

        public double EntrustPrice { get; set; }

        public int BusinessAmount { get; set; }

        public double BusinessPrice { get; set; }

        public double BusinessBalance { get; set; }

        public int EntrustTime { get; set; }
    }

    /// <summary>Answer to a batch of stock orders.</summary>
    public class ComStockEntrustResponse : Response
    {
        public int SuccessNum { get; set; }

        public List<StockEntrustResponse> stockEntrustResponses { get; set; }

        public int FailNum { get; set; }
    }

    /// <summary>Withdrawal of a stock order.</summary>
    public class StockWithdrawEntrustRequest
    {
        public string EntrustNo { get; set; }

        public string Code { get; set; }

        public string ModelID { get; set; }

        public string ExchangeType { get; set; }

        public string AccountID { get; set; }

        public int BatchNo { get; set; }
    }

    /// <summary>Answer to a stock withdrawal.</summary>
    public class StockWithdrawResponse : Response
    {
        public string AccountID { get; set; }

        public int BatchNo { get; set; }

        public string EntrustNo { get; set; }
    }

    /// <summary>Answer to a batch of stock withdrawals.</summary>
    public class ComStockWithdrawResponse : Response
    {

    }

    /// <summary>Withdrawal of a futures order.</summary>
    public class FutureWithdrawRequset
    {
        public string EntrustNo { get; set; }

        public string OrderRef { get; set; }

        public int SessionId { get; set; }

        public int FrontId { get; set; }

        public string Account { get; set; }

        public string ContractCode { get; set; }

        public string ModelID { get; set; }
    }

    /// <summary>Answer to a futures withdrawal.</summary>
    public class FutureWithdrawResponse : Response
    {

    }

    /// <summary>Query of one futures order.</summary>
    public class FutureQryEntrustRequest
    {
        public string ContractCode { get; set; }

        public string EntrustNo { get; set; }

        public string ExchangeType { get; set; }

        public int FrontId { get; set; }

        public string Account { get; set; }

        public int SessionId { get; set; }

        public string OrderRef { get; set; }
    }

    /// <summary>Query of an ETF's basket.</summary>
    public class ETFDetailInfoRequest
    {
        public string StockCode { get; set; }

        public string ExchangeType { get; set; }

        public string ContractCode { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>An ETF and its basket.</summary>
    public class ETFDetailInfoResponse
    {
        public string ETFCode1 { get; set; }

        public int MintradeUnit { get; set; }

        public List<EtfComponentInfo> Complist { get; set; }

        public string ETFCode { get; set; }

        public string ETFName { get; set; }

        public double CashBalance { get; set; }

        public string ETFCode2 { get; set; }

        public string ETFCode3 { get; set; }

        public string ETFCode4 { get; set; }

        public double PreCashBalance { get; set; }

        public double Nav { get; set; }

        public double NavperCu { get; set; }

        public double MaxCashRatio { get; set; }

        public bool Publish { get; set; }

        public int TradingDay { get; set; }

        public int BatchNo { get; set; }

        public string ExchangeType { get; set; }

        public string ContractCode { get; set; }

        public string StockCode { get; set; }

        public string DetailStockCode { get; set; }

        public string DetailContractFlag { get; set; }

        public string DetailStockCapital { get; set; }

        public string DetailDayFlag { get; set; }

        public string DetailReplaceFlag { get; set; }

        public string DetailReplaceBan { get; set; }

        public double DetailReplaceRatio { get; set; }

        public string DetailStockOther { get; set; }

        public string MaxRedeemLimit { get; set; }

        public string MaxSubscribeLimit { get; set; }

        public double NetValue { get; set; }
    }

    /// <summary>Query of the ETF codes.</summary>
    public class ETFCodeQueryRequest
    {

    }

    /// <summary>An ETF code and its fund code.</summary>
    public class ETFCodeQueryResponse
    {
        public string FundCode { get; set; }

        public string StockCode { get; set; }

        public string ExchangeType { get; set; }

        public string ContractCode { get; set; }

        public string ContractName { get; set; }

        public int AmountPerHand { get; set; }

        public double Balance { get; set; }

        public double ClearBalance { get; set; }

        public double MaximumRatio { get; set; }

        public bool IsRGFlag { get; set; }
    }

    /// <summary>A component of an ETF basket.</summary>
    public class EtfComponentInfo
    {
        public string ComponentCode { get; set; }

        public string ComponentMarket { get; set; }

        public string ComponentName { get; set; }

        public long ComponentAmount { get; set; }

        public double ReplaceRatio { get; set; }

        public char ReplaceFlag { get; set; }

        public double ReplaceBalance { get; set; }
    }

    /// <summary>A futures contract.</summary>
    public class ContractCodeQueryResponse
    {
        public string ExchangeType { get; set; }

        public string ContractType { get; set; }

        public char ProductClass { get; set; }

        public string ContractCode { get; set; }

        public string ContractCodeName { get; set; }

        public int OpenDate { get; set; }

        public int ExpireDate { get; set; }

        public int Multiplier { get; set; }

        public double PriceTick { get; set; }

        public int DeliverYear { get; set; }

        public int DeliverMonth { get; set; }

        public string StrikePrice { get; set; }

        public string UnderlyingContractCode { get; set; }

        public string OptionsType { get; set; }
    }

    /// <summary>A futures contract kind.</summary>
    public class ContractTypeQueryResponse
    {
        public string ContractType { get; set; }

        public string ContractName { get; set; }

        public string ExchangeType { get; set; }
    }

    /// <summary>An error that the trade layer reported.</summary>
    public class ErrorResponse : Response
    {
        public string EntrustKey { get; set; }
    }

    /// <summary>An error of a stock request.</summary>
    public class StockErrorResponse : ErrorResponse
    {
        public int RequestId { get; set; }

        public int ErrorNo { get; set; }

        public string RequestType { get; set; }
    }

    /// <summary>A stock position.</summary>
    public class StockHoldInfoQueryResponse
    {
        public string StockCode { get; set; }

        public int EnableAmount { get; set; }

        public double Balance { get; set; }

        public double CostPrice { get; set; }

        public int CanUsableAmount { get; set; }

        public string ExchangeType { get; set; }

        public double IncomeBalance { get; set; }

        public double LastPrice { get; set; }

        public double ProfitCost { get; set; }

        public double PurchaseFare { get; set; }

        public string StockHolder { get; set; }

        public string StockName { get; set; }

        public int StockRemainQty { get; set; }

        public string StockType { get; set; }

        public int HoldAmount { get; set; }

        public int CurrentAmount { get; set; }

        public int FrozenAmount { get; set; }

        public double AvBuyPrice { get; set; }

        public double CostBalance { get; set; }

        public char DelistFlag { get; set; }

        public int DelistDate { get; set; }

        public double MarketValue { get; set; }
    }

    /// <summary>A futures position.</summary>
    public class FutureHoldInfoQueryResponse
    {
        public int HoldAmount { get; set; }

        public int TodayEnableAmount { get; set; }

        public int OldEnableAmount { get; set; }

        public string PreBS { get; set; }

        public string BS { get; set; }

        public string BrokerID { get; set; }

        public string InvestorID { get; set; }

        public string ContractCode { get; set; }

        public string HoldPosition { get; set; }

        public string PreHoldPosition { get; set; }

        public string TdHoldPosition { get; set; }

        public string PosiDirection { get; set; }

        public string HedgeType { get; set; }

        public double HoldAvgPrice { get; set; }

        public double HoldMargin { get; set; }

        public double FloatProfit { get; set; }

        public string ExchangeType { get; set; }

        public double HoldCost { get; set; }

        public double PreSettlementPrice { get; set; }

        public double SettlementPrice { get; set; }

        public string PosiPL { get; set; }

        public int OpenDate { get; set; }

        public double OpenCost { get; set; }

        public double OpenPrice { get; set; }

        public double OpenAvgPrice { get; set; }

        public double MatchProfit { get; set; }

        public double StrikeProfit { get; set; }

        public string StrikePrice { get; set; }

        public double HsPositionProfit { get; set; }

        public double TSPositionProfit { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public int EnableAmount { get; set; }
    }

    /// <summary>Funds of a stock account.</summary>
    public class StockQryBalanceResponse : Response
    {
        public double FundBalance { get; set; }

        public double EnableBalance { get; set; }

        public double TotalBalance { get; set; }

        public double HoldBanlance { get; set; }
    }

    /// <summary>Funds of a futures account.</summary>
    public class FutureQryBalanceResponse : Response
    {
        public double TotalBalance { get; set; }

        public double EnableBalance { get; set; }

        public double HoldBanlance { get; set; }

        public string BalanceInfo { get; set; }

        public double EnableCash { get; set; }

        public bool IsLast { get; set; }

        public string RefreshStatus { get; set; }

        public double RepairCash { get; set; }

        public double ReserveBalance { get; set; }

        public double RiskDegree { get; set; }

        public string UsableCollateral { get; set; }

        public double UsableCash { get; set; }

        public double FrozenBalance { get; set; }

        public double RealBalance { get; set; }

        public int RiskLevel { get; set; }

        public double OtherBalance { get; set; }

        public string UnbalancePL { get; set; }

        public double OpenOrderBalance { get; set; }

        public double DealBalance { get; set; }

        public string DealCommission { get; set; }

        public string DealDeposit { get; set; }

        public double OptMarketValue { get; set; }
    }

    /// <summary>Answer to an ETF creation.</summary>
    public class ETFApplyResonse : Response
    {
        public string RedeemCode { get; set; }

        public int EntrustNo { get; set; }

        public int EntrustTime { get; set; }

        public int BatchNo { get; set; }

        public string ApplyCode { get; set; }

        public bool IsError { get; set; }

        public double IOPV { get; set; }
    }

    /// <summary>An option contract.</summary>
    public class OptionCodeItem
    {
        public string ExchangeType { get; set; }

        public string OptionCode { get; set; }

        public string ContractCode { get; set; }

        public string OptionName { get; set; }

        public OptionType OptionType { get; set; }

        public string StockCode { get; set; }

        public int AmountPerHand { get; set; }

        public OptionStyle OptionMode { get; set; }

        public double ExercisePrice { get; set; }

        public double PriceStep { get; set; }

        public int BeginDate { get; set; }

        public int EndDate { get; set; }

        public int ExeBeginDate { get; set; }

        public int ExeEndDate { get; set; }
    }

    /// <summary>Funds of an option account.</summary>
    public class OptionAssetItem
    {
        public double TotalAsset { get; set; }

        public double FundAsset { get; set; }

        public double EnableBalance { get; set; }

        public double EnableBailBalance { get; set; }

        public double UsedBailBalance { get; set; }

        public double IncomeBalance { get; set; }

        public double RiskDegree { get; set; }

        public double RealRiskDegree { get; set; }

        public double RealUsedBail { get; set; }

        public double FetchBalance { get; set; }

        public int EntAmount { get; set; }

        public int PlaQty { get; set; }

        public int CanBuyOpenQty { get; set; }

        public int CanBuyMaxQty { get; set; }

        public int CanSellOpenQty { get; set; }

        public int CanSellMaxQty { get; set; }

        public int PayQty { get; set; }

        public int InDealQty { get; set; }

        public double AvalibleAmt { get; set; }

        public double BailAmt { get; set; }

        public double FrozenAmt { get; set; }

        public double FundAmt { get; set; }

        public double AssetAmt { get; set; }

        public string TotalWithdraw { get; set; }
    }

    /// <summary>An option position.</summary>
    public class OptionHoldItem
    {
        public string ExchangeType { get; set; }

        public OptionHoldDirection HoldType { get; set; }

        public string OptionCode { get; set; }

        public string StockCode { get; set; }

        public string ContractCode { get; set; }

        public string OptionName { get; set; }

        public int CurrentAmount { get; set; }

        public int HoldAmount { get; set; }

        public int EnableAmount { get; set; }

        public double CostPrice { get; set; }

        public double MarketValue { get; set; }

        public double CostBalance { get; set; }

        public double IncomeBalance { get; set; }

        public string AccountID { get; set; }

        public double RealHoldMargin { get; set; }

        public double StaticHoldMargin { get; set; }

        public string HoldPosi { get; set; }

        public string CanUsed { get; set; }

        public OptionType OptionType { get; set; }

        public string PlaType { get; set; }

        public OptionHoldDirection HoldDirection { get; set; }

        public int PlaAmount { get; set; }

        public double PlaAvlPrice { get; set; }

        public double CompRatio { get; set; }

        public string CompBal { get; set; }

        public string CheckFlag { get; set; }
    }

    /// <summary>Report of an option order.</summary>
    public class OptionEntrustItem : QueryResponse
    {
        public OptionEntrustItem Clone()
        {
            return (OptionEntrustItem)MemberwiseClone();
        }

        public int BatchNo { get; set; }

        public string ExchangeType { get; set; }

        public string OptionCode { get; set; }

        public string ContractCode { get; set; }

        public string StockCode { get; set; }

        public FuturesDirection EntrustOC { get; set; }

        public CoveredFlag CoveredFlag { get; set; }

        public string OptionName { get; set; }

        public int WithdrawAmount { get; set; }

        public string CancelInfo { get; set; }

        public int EntrustTime { get; set; }

        public new int EntrustNo { get; set; }

        public override string GetEntrustKey()
        {
            return EntrustNo.ToString();
        }
    }

    /// <summary>An option exercise assignment.</summary>
    public class OptionExeassignResponse
    {
        public string ExchangeType { get; set; }

        public OptionHoldDirection OptionHoldType { get; set; }

        public string OptionCode { get; set; }

        public string StockCode { get; set; }

        public string OptionName { get; set; }

        public OptionType OptionType { get; set; }

        public string StockType { get; set; }

        public double ExercisePrice { get; set; }

        public double ExerciseAmount { get; set; }

        public double ExefrozenBalance { get; set; }

        public int SettleAmount { get; set; }

        public double SettleBalance { get; set; }

        public string ContractCode { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public int EntrustAmount { get; set; }

        public double EntrustPrice { get; set; }

        public int EntrustDate { get; set; }

        public int EntrustTime { get; set; }

        public EntrustStatus EntrustStatus { get; set; }

        public string Message { get; set; }
    }

    /// <summary>An option order to place.</summary>
    public class StockOptionEntrustRequest : Request
    {
        public string OptionCode { get; set; }

        public string ExchangeType { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public FuturesDirection EntrustOC { get; set; }

        public double EntrustPrice { get; set; }

        public int EntrustAmount { get; set; }

        public string EntrustProp { get; set; }

        public CoveredFlag CoveredFlag { get; set; }

        public string AccountID { get; set; }

        public string ContractCode { get; set; }

        public string ModelID { get; set; }
    }

    /// <summary>Answer to an option order.</summary>
    public class StockOptionEntrustResponse : Response
    {
        public string GetEntrustKey()
        {
            return EntrustNo.ToString();
        }

        public int InitDate { get; set; }

        public int EntrustTime { get; set; }

        public int EntrustNo { get; set; }

        public int BatchNo { get; set; }

        public int ReportNo { get; set; }

        public int BusinessAmount { get; set; }

        public double BusinessBalance { get; set; }

        public double BusinessPrice { get; set; }

        public int EntrustAmount { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public int EntrustDate { get; set; }

        public double EntrustPrice { get; set; }

        public EntrustStatus EntrustStatus { get; set; }

        public int ReportTime { get; set; }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>Withdrawal of an option order.</summary>
    public class StockOptionWithdrawRequest
    {
        public int EntrustNo { get; set; }

        public string ExchangeType { get; set; }

        public string AccountID { get; set; }

        public string ModelID { get; set; }

        public string Account { get; set; }
    }

    /// <summary>Answer to an option withdrawal.</summary>
    public class StockOptionWithDrawResponse : Response
    {
        public int InitDate { get; set; }

        public int EntrustNo { get; set; }

        public int EntrustNoOld { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>Locking or unlocking stock for covered options.</summary>
    public class StockCoveredLockRequest
    {
        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public int EntrustAmount { get; set; }

        public char LockDirection { get; set; }

        public string ContractCode { get; set; }

        public int Amount { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>Answer to a covered lock.</summary>
    public class StockCoveredLockResponse : Response
    {
        public int InitDate { get; set; }

        public int EntrustNo { get; set; }

        public int EntrustTime { get; set; }

        public string AccountID { get; set; }

        public string OrderSN { get; set; }
    }

    /// <summary>Query of the stock that can be locked for covered options.</summary>
    public class StockCoveredAvalibleAmountQueryRequest
    {
        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public char LockDirection { get; set; }

        public string ContractCode { get; set; }

        public string CountType { get; set; }

        public int CanUseAmount { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>Stock that can be locked for covered options.</summary>
    public class StockCoveredAvalibleAmountQueryResponse : Response
    {
        public string ExchangeType { get; set; }

        public string StockType { get; set; }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        public int EnableAmount { get; set; }

        public string AccountID { get; set; }

        public int CanUseAmount { get; set; }
    }

    /// <summary>Query of the option amount that can be ordered.</summary>
    public class OptionEnableAmountRequest
    {
        public string ExchangeType { get; set; }

        public string OptionCode { get; set; }

        public int CanUseAmount { get; set; }

        public string AccountID { get; set; }
    }

    /// <summary>Option amount that can be ordered.</summary>
    public class OptionEnableAmountResponse : Response
    {
        public string AccountID { get; set; }

        public int CanUseAmount { get; set; }
    }

    /// <summary>An ETF creation to place.</summary>
    public class ETFApplyRequest
    {
        public string StockCode { get; set; }

        public string Market { get; set; }

        public int EntrustAmount { get; set; }

        public double EntrustPrice { get; set; }

        public int BatchNo { get; set; }

        public string ModelID { get; set; }
    }

    /// <summary>An ETF redemption to place.</summary>
    public class ETFRedeemRequest : ETFApplyRequest
    {
    }

    /// <summary>Answer to an ETF redemption.</summary>
    public class ETFRedeemResponse : ETFApplyResonse
    {
    }

    /// <summary>Query of the option amount that the cash allows.</summary>
    public class OptionToCashRequest
    {
        public string ExchangeType { get; set; }

        public string OptionCode { get; set; }

        public double EntrustPrice { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public FuturesDirection EntrustOC { get; set; }

        public CoveredFlag CoveredFlag { get; set; }
    }

    /// <summary>Option amount that the cash allows.</summary>
    public class OptionToCashResponse : Response
    {
        public int EnableAmount { get; set; }

        public int MaxEntrustAmount { get; set; }
    }

    /// <summary>Answer to a batch of stock orders.</summary>
    public class StockEntrustResponsePack : Response
    {
        public int SuccessNum { get; set; }

        public int FailNum { get; set; }

        public List<StockEntrustResponse> stockEntrustResponses { get; set; }
    }
}
