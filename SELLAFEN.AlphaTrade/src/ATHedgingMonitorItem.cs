/*
 * Hedges one portfolio's stock trading with futures orders. It keeps three ATHegdingData records
 * (buy, sell and transfer) for a single ATPortfolioMonitorItem, works out how many contracts to
 * hedge from planned stock amounts and exposure settings, then places, tracks and withdraws those
 * futures orders. SetMonitorItem must run first, because it binds the portfolio, the log region,
 * the quote handler and the hedge records that every later method reads. CalculatePlanAmount or
 * CalculateTranferPlanAmount sets PlanAmount. HedgingOrder then sends throttled orders through
 * FutureOrder, which registers each one in Responses, and order reports come back through
 * UpdateResponse to update amounts and positions. A background thread started by
 * StartHedgingMonitor withdraws unfinished orders after the remedy time; it shares Responses under
 * _syncObj and is stopped through _tokenSource.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.WPF.Controls;
using TORREBEX.Log;
using DCC = SELLAFEN.DataCenter.SELLAFENContext;
using SELLAFEN.DataCenter;
using SELLAFEN.AlgoTrade;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;

namespace SELLAFEN.AlphaTrade 
{
    public class ATHedgingMonitorItem : Region, IDisposable, IUpdateResponse
    {

        /// <summary>
        /// Set to true by the constructor and by StartHedgingMonitor, and to false by
        /// StopAllStockMonitor once the stock monitors have been told to stop.
        /// </summary>
        private bool _bContinue = true;
        private object _lockObj;
        /// <summary>
        /// Lock taken around reads and writes of Responses and FutureIdOrders in InsertOrder,
        /// UpdateResponse, StopHedgingMonitor and CheckOrderStatusFun. These run on the caller's
        /// thread, on the order task and on the checker thread, so the lock keeps them from
        /// touching the dictionary at the same time.
        /// </summary>
        private object _syncObj;
        /// <summary>
        /// Holds the contract that CalculatePlanAmount last subscribed to with
        /// SubscribeType.Normal: the buy contract for a buying monitor, the sell contract for a
        /// selling monitor.
        /// </summary>
        private string _contractCode = null;
        /// <summary>
        /// Controls the checker thread started by CheckOrderStatus. InitMonitor replaces it with a
        /// fresh source. StopHedgingMonitor, the quote handler (outside trading time) and
        /// CheckOrderStatus (when FutureNeedStop is set) cancel it, which ends the loop in
        /// CheckOrderStatusFun.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Running traded balance of the hedge orders. The plan calculations reset it to 0, and
        /// UpdateHaBalance changes it by the difference between successive reports so it can derive
        /// an average BusinessPrice.
        /// </summary>
        private double _totalOrderBalance = 0;//对冲所有成交金额

        private bool hasmidprice = true;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private ATPortfolio  _Portfolio;
        /// <summary>
        /// The ATPortfolio whose Id equals MonitorItem.Id. Several methods look it up again from
        /// PortfolioManager before use so they read the current HedgingSetting: contract codes,
        /// directions, exposures, price offsets and withdraw times.
        /// </summary>
        private ATPortfolio Portfolio
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _Portfolio;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _Portfolio = value;
            }
        }

        /// <summary>
        /// key=order ref,value=response
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private Dictionary<string, FutureEntrustInfo>  _Responses;
        /// <summary>
        /// Orders placed by this item, keyed by ArbitrageHelper.GetFutureKey. SetMonitorItem and
        /// StartHedgingMonitor assign a new empty dictionary, so after a restart neither the
        /// checker nor UpdateResponse sees orders placed before it.
        /// </summary>
        public Dictionary<string, FutureEntrustInfo> Responses
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _Responses;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _Responses = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private Dictionary<string, FutureEntrustInfo>  _SingleOrders;
        private Dictionary<string, FutureEntrustInfo> SingleOrders
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _SingleOrders;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _SingleOrders = value;
            }
        }

        /// <summary>
        /// key=订单前置Id + 会话编号 + 报单引用,key相同表示为同一个委托
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private HashSet<string>  _FutureIdOrders;
        /// <summary>
        /// Every key that passes through InsertOrder is added here. The JsonProperty attribute
        /// makes this private set serialized, and SetMonitorItem only creates it when it is null,
        /// so a set restored from JSON is kept.
        /// </summary>
        [JsonProperty]
        private HashSet<string> FutureIdOrders
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _FutureIdOrders;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _FutureIdOrders = value;
            }
        }

        /// <summary>
        /// Assigned in SetMonitorItem from the container. The other methods write their logs
        /// through the container's LogRegion directly.
        /// </summary>
        private Log _logRegion;

        /// <summary>
        /// 合约简称
        /// </summary>
        public string ContractCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.ContractCode); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.ContractCode, value); }
        }

        /// <summary>
        /// 买入的对冲数据
        /// </summary>
        public ATHegdingData BuyData
        {
            // Plan, order and traded amounts for hedging while the portfolio is buying.
            // SetMonitorItem creates it with the buy contract code.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.BuyData); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.BuyData, value); }
        }
    
        /// <summary>
        /// 卖出的对冲数据
        /// </summary>
        public ATHegdingData SellData
        {
            // Sell-side hedge record. SetMonitorItem creates it with the sell contract code.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.SellData); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.SellData, value); }
        }
     
        /// <summary>
        /// 移仓的对冲数据
        /// </summary>
        public ATHegdingData TransferData
        {
            // Record used for hedging during a transfer. It is created with the sell contract
            // code, so UpdateSnapshot prices it from the same quotes as SellData.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.TransferData); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.TransferData, value); }
        }

        /// <summary>
        /// 当前对冲数据
        /// </summary>
        public ATHegdingData MonitorData
        {
            // Always points at one of BuyData, SellData or TransferData: BuyData after
            // SetMonitorItem, then whichever record SetHedgingData picks.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.MonitorData); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.MonitorData, value); }
        }
        /// <summary>
        /// 对冲下单停止
        /// </summary>
        public bool FutureNeedStop
        {
            // Set to true by the quote handler once it is outside trading time, and to false by
            // InitMonitor. When it is true, CheckOrderStatus cancels the token before starting its
            // thread, so that thread exits straight away.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.FutureNeedStop); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.FutureNeedStop, value); }
        }

        /// <summary>
        /// 实际下单股票数
        /// </summary>
        public int ActualPlanAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.ActualPlanAmount); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.ActualPlanAmount, value); }
        }

        /// <summary>
        /// 是否重新挂单
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private bool  _IsNeedReOrder;
        public bool IsNeedReOrder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _IsNeedReOrder;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _IsNeedReOrder = value;
            }
        }

        /// <summary>
        /// 开始监控组合对冲时间(开始后不出来新交易不会撤对冲单)
        /// </summary>
        public DateTime BeginTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.BeginTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.BeginTime, value); }
        }

        /// <summary>
        /// 停止监控组合对冲时间(结束后如果还有对冲单就撤)
        /// </summary>
        public DateTime EndTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.EndTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.EndTime, value); }
        }

        /// <summary>
        /// 不再新增对冲下单(比如暂停状态)
        /// </summary>
        public bool StopOrderFlag
        {
            // StartHedgingMonitor sets it to true. CheckOrderStatusFun withdraws overdue orders
            // only while it is true; with it false, overdue orders are skipped.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.StopOrderFlag); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.StopOrderFlag, value); }
        }
       

        /// <summary>
        /// Earliest moment HedgingOrder may send the next buy-side order. Once DateTime.Now passes
        /// it, an order goes out and it moves forward by OtherSetting.EntrustInterval seconds. With
        /// an interval of 5, for example, at most one buy order is sent every 5 seconds.
        /// </summary>
        public DateTime BuyTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.BuyTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.BuyTime, value); }
        }

        /// <summary>
        /// Sell-side counterpart of BuyTime. It throttles HedgingOrder's sell orders to one per
        /// EntrustInterval seconds.
        /// </summary>
        public DateTime SellTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.SellTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.SellTime, value); }
        }

        public DateTime BuyWithdrawTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.BuyWithdrawTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.BuyWithdrawTime, value); }
        }

        public DateTime SellWithdrawTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => this.SellWithdrawTime); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => this.SellWithdrawTime, value); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private ATPortfolioMonitorItem  _monitorItem;
        /// <summary>
        /// JsonIgnore keeps this back-reference to the owning monitor item out of the serialized
        /// form.
        /// </summary>
        [JsonIgnore]
        public ATPortfolioMonitorItem MonitorItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _monitorItem;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _monitorItem = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private ATPortfolioTradeStatus  _tradeStatus;
        /// <summary>
        /// The actual trading state. It decides which record GetTradingHedgingData returns and
        /// which branch HedgingOrder takes, independently of MonitorItem.TabItemStatus, which
        /// GetCurrentData uses.
        /// </summary>
        public ATPortfolioTradeStatus tradeStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _tradeStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _tradeStatus = value;
            }
        }
        //改为多组合的临时状态
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

        private double  _TempBaseRatioExposure;
        /// <summary>
        /// Base exposure for multi-portfolio hedging, stored by the plan calculations. HedgingOrder
        /// and TransferringHedgingOrder read it in market-value mode in place of StandardExposure.
        /// </summary>
        public double TempBaseRatioExposure
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _TempBaseRatioExposure;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _TempBaseRatioExposure = value;
            }
        }


        /// <summary>
        /// Binds this item to a monitor item and must run before any other method. It looks up the
        /// portfolio with the same Id, resets Responses, takes the log region, attaches the quote
        /// handler (which Dispose detaches), builds fresh buy, sell and transfer records from
        /// HedgingSetting, and subscribes quotes for each existing hedge position with
        /// SubscribeType.Portfolio so that UpdateSnapshot can revalue them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetMonitorItem(ATPortfolioMonitorItem monitorItem)
        {
            this.MonitorItem = monitorItem; 
            // First throws InvalidOperationException when no portfolio has the monitor item's Id.
            this.Portfolio = ((AlphaTrade) monitorItem.Container).PortfolioManager.Portfolios.First(m => m.Id == monitorItem.Id);
            Responses = new Dictionary<string, FutureEntrustInfo>();
            if (FutureIdOrders == null) FutureIdOrders = new HashSet<string>();
            this._logRegion = ((AlphaTrade) monitorItem.Container).LogRegion;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            this.BuyData = new ATHegdingData() { ContractCode = this.Portfolio.HedgingSetting.BuyContractCode };
            this.SellData = new ATHegdingData() { ContractCode = this.Portfolio.HedgingSetting.SellContractCode };
            this.TransferData = new ATHegdingData() { ContractCode = this.Portfolio.HedgingSetting.SellContractCode };
            // The display starts on the buy record until SetHedgingData chooses another one.
            this.MonitorData = this.BuyData;
            if (this.MonitorItem.HedgingPositions != null && this.MonitorItem.HedgingPositions.Count > 0)
            {
                foreach (var item in this.MonitorItem.HedgingPositions) 
                {
                    QuaberixContext.QuoteAdapter.Subscribe(item.ContractCode , Constants.FUTURE_EXCHANGE_TYPE, this, SubscribeType.Portfolio);
                }
            }
            // The container is set only if none is set yet. FutureOrder and CheckOrderStatusFun
            // read the trading account from this.Container.
            if (this.Container == null) this.SetContainer(monitorItem.Container);
        }

        /// <summary>
        /// 启动对冲监控
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartHedgingMonitor()
        {
            // InitMonitor cancels any earlier checker thread and, during trading time only, starts
            // a new one with a fresh token. Setting StopOrderFlag next lets that thread withdraw
            // overdue orders. The new Responses dictionary means orders tracked before this call
            // are no longer checked or matched to reports.
            InitMonitor();
            this.StopOrderFlag = true;
            _bContinue = true;
            Responses = new Dictionary<string, FutureEntrustInfo>();
            Responses.Clear();
        }

        /// <summary>
        /// 计算总的对冲数
        /// </summary>
        /// <param name="monitor"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CalculatePlanAmount(ATTradeMonitor monitor)
        {
            // Sets the hedge plan, in contracts, for a buying or selling stock monitor and returns
            // it. Stock plan value (PlanAmount × BasePrice over portfolio details found in the
            // monitor) is turned into contracts by dividing by Multiplier and IndexBasePrice; in
            // market-value mode it is also scaled by (1 − StandardExposure/100). The sell plan
            // subtracts the exposure gap and the buy plan adds it. Both are rounded away from zero
            // and floored at 0.
            _totalOrderBalance = 0;
            ATHegdingData hedging = GetHedingData(monitor);
            this.Portfolio = ((AlphaTrade)monitor.Container).PortfolioManager.Portfolios.First(m => m.Id == MonitorItem.Id);
            double hedgingAmount = 0;
            //给多组合对冲用的基准敞口
            double tempBaseRatioExposure = MonitorItem.ExposureType == ExposureType.股数法 ? MonitorItem.StandardExposure : (MonitorItem.BaseMarketValue / MonitorItem.IndexBasePrice /MonitorItem.Index.Multiplier * MonitorItem.StandardExposure/100);
            TempBaseRatioExposure = tempBaseRatioExposure;
            //采用市值法时，股票敞口基础值为要配对的组合持仓市值,而不是监控辅助设置的值
            double avarBuyAmount = 0;//股票买入总金额
            // ToDictionary throws ArgumentException if two monitor items share a StockCode, so
            // each code must appear only once in the monitor.
            var dic = monitor.MonitorItems.ToDictionary(key => key.StockCode);
            foreach (var m in this.Portfolio.Details)
            {
                // Portfolio stocks that the monitor does not trade add nothing to the stock value.
                if(dic.ContainsKey(m.StockCode))                {
                    avarBuyAmount += (dic[m.StockCode].PlanAmount) * m.BasePrice;
                }
            }
            if (monitor is ATSellingMonitor)//监控卖出
            {
                hedging.FuturesDirection = this.Portfolio.HedgingSetting.SellDirection;
                hedging.FuturesEntrustBS = EntrustBS.卖出;
                hedging.ContractCode = this.Portfolio.HedgingSetting.SellContractCode;//对冲合约		   
                // The gap between the current BaseExposure and the base exposure. For example, in
                // 股数法 mode with BaseExposure 3 and StandardExposure 1, the gap is 2.
                hedgingAmount = this.MonitorItem.BaseExposure - tempBaseRatioExposure;//计算当前敞口
                var avarAmount = this.MonitorItem.ExposureType == ExposureType.股数法 ? avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice 
                    :avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice * (1- this.MonitorItem.StandardExposure / 100);
                // Example: a stock value of 6,000,000 with Multiplier 200 and IndexBasePrice 4000
                // gives 7.5 contracts; 7.5 − gap 2 = 5.5, which rounds away from zero to 6. If the
                // gap exceeds the stock value the result is clamped to 0.
                hedging.PlanAmount = (int)Math.Max(Math.Round(avarAmount - hedgingAmount, MidpointRounding.AwayFromZero), 0);//计算对冲单下单数量自动转换为int
                var hedge = monitor.ParentMonitor.HedgingPositions.Where(m => m.ContractCode == this.Portfolio.HedgingSetting.SellContractCode).FirstOrDefault();
                // OrderPara carries the withdraw remedy time, which the checker thread reads as
                // milliseconds after EntrustTime, and the price offset and direction that
                // FutureOrder uses.
                this.SellData.OrderPara = new OrderAction() { FutureWithdrawRemedyTime = this.Portfolio.HedgingSetting.SellWithdrawTime.Value, futureOrder = new FutureOrderInfo() { Code = this.Portfolio.HedgingSetting.SellContractCode, Market = Constants.FUTURE_EXCHANGE_TYPE, Offset = this.Portfolio.HedgingSetting.SellPriceOffset, FutureDirection = this.Portfolio.HedgingSetting.SellDirection } };
                this._contractCode = this.Portfolio.HedgingSetting.SellContractCode;
                // A Normal subscription makes OnPublished deliver this contract's quotes, so
                // UpdateSnapshot keeps SellData.LastPrice current.
                QuaberixContext.QuoteAdapter.Subscribe(_contractCode, Constants.FUTURE_EXCHANGE_TYPE, this, SubscribeType.Normal);
            }
            else if (monitor is ATBuyingMonitor)//监控买入
            {
                hedging.FuturesDirection = this.Portfolio.HedgingSetting.BuyDirection;
                hedging.FuturesEntrustBS = EntrustBS.买入;
                hedging.ContractCode = this.Portfolio.HedgingSetting.BuyContractCode;//对冲合约		     
                hedgingAmount = this.MonitorItem.BaseExposure - tempBaseRatioExposure;//计算当前敞口
                var avarAmout = MonitorItem.ExposureType == ExposureType.股数法 ? avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice 
                    : avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice * (1- this.MonitorItem.StandardExposure/100);
                // With the same numbers as the sell example, 7.5 + 2 = 9.5, which rounds to 10.
                hedging.PlanAmount = (int)Math.Max(Math.Round(avarAmout + hedgingAmount, MidpointRounding.AwayFromZero), 0);//计算对冲单下单数量
                var hedge = monitor.ParentMonitor.HedgingPositions.Where(m => m.ContractCode == this.Portfolio.HedgingSetting.BuyContractCode).FirstOrDefault();
                // A missing position on the buy contract under 卖套保 only triggers a warning box;
                // the plan is still returned.
                if (hedge == null)
                {
                    if (hedging.FuturesDirection == FuturesDirection.卖套保)
                    {
                        ((AlphaTrade)MonitorItem.Container).MessageBox.Show($"组合{Portfolio.HedgingSetting.BuyContractCode}持仓不存在，对冲单需要买开仓合约，可能不会成交，可转为买平仓合约成交", "提醒", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }
                this.BuyData.OrderPara = new OrderAction() { FutureWithdrawRemedyTime = Portfolio.HedgingSetting.BuyWithdrawTime.Value, futureOrder = new FutureOrderInfo() { Code = Portfolio.HedgingSetting.BuyContractCode, Market = Constants.FUTURE_EXCHANGE_TYPE, Offset = Portfolio.HedgingSetting.BuyPriceOffset, FutureDirection = Portfolio.HedgingSetting.BuyDirection } };
                _contractCode = Portfolio.HedgingSetting.BuyContractCode;
                QuaberixContext.QuoteAdapter.Subscribe(_contractCode, Constants.FUTURE_EXCHANGE_TYPE, this, SubscribeType.Normal);
            }
            if (hedging.PlanAmount < 0) { hedging.PlanAmount = 0; }
            // ProgressBarValue is the traded fraction, for example 3 traded of a plan of 10 gives
            // 0.3. The check skips the division when the plan is zero.
            if (hedging.PlanAmount != 0) hedging.ProgressBarValue = (double)hedging.BusinessAmount / (double)hedging.PlanAmount;
            // The direction is copied back from OrderPara, which the branch above has just rebuilt
            // for a buying or selling monitor.
            hedging.FuturesDirection = hedging.OrderPara.futureOrder.FutureDirection;
            return hedging.PlanAmount;
        }

        /// <summary>
        /// 根据开始、结束监控时间判断是否能开始委托下单
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanStartOrder()
        {
            // Checks whether the record behind the current tab may start ordering. 买套保 or a zero
            // plan always passes. Otherwise a hedge position on that side's contract must exist,
            // have the matching sign (negative for EntrustBS.卖出, positive for EntrustBS.买入), and
            // be at least as large as PlanAmount. Example: selling with HoldAmount −5 passes for a
            // plan of 3, fails for a plan of 6, and fails for any plan if HoldAmount is +5.
            var data = GetCurrentData();
            if (data.FuturesDirection == FuturesDirection.买套保 || data.PlanAmount == 0)  return true;
            //对冲合约到现货方向	 我们不帮客户平仓
            var hedge =this.MonitorItem.HedgingPositions.Where(e => e.ContractCode == (data.FuturesEntrustBS == EntrustBS.卖出 ? Portfolio.HedgingSetting.SellContractCode : Portfolio.HedgingSetting.BuyContractCode)).FirstOrDefault();
            if (hedge == null)
            {
                return false;
            }
            else
            {
                //卖出，净持仓小于0并且 卖出完成后不能超过净持仓
                if (data.FuturesEntrustBS == EntrustBS.卖出)
                {
                    if (hedge.HoldAmount < 0 && (data.PlanAmount <= Math.Abs(hedge.HoldAmount)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else //买入，净持仓需要大于0并且 买入后不能超出
                {
                    if (hedge.HoldAmount > 0 && (data.PlanAmount <= Math.Abs(hedge.HoldAmount)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StopHedgingMonitor()
        {
            // Cancelling first ends the checker loop, so it does not send its own withdrawals
            // while this method marks the orders. Responses is copied under the lock and the
            // withdraw calls are made outside it.
            _tokenSource.Cancel();
            var responses = new List<FutureEntrustInfo>();
            lock (_syncObj)
            {
                if (this.Responses != null)
                    responses = this.Responses.Values.ToList();
            }
            foreach (var response in responses)
            {
                //只有在交易状态下，并且没有撤销过，并且是可撤销的才进行撤销
                if (!ArbitrageHelper.IsFutuEntrustFinished(response.response))
                {
                    // Every unfinished order is flagged as withdrawn with no re-order before the
                    // status checks. This way a later cancel report reaching UpdateResponse does
                    // not place a replacement order, even for orders this loop does not withdraw.
                    var withdrawed = response.IsWithdrawed;
                    response.IsWithdrawed = true;
                    response.IsNeedReedem = false;
                    response.IsReedemed = false;
                    if (!ArbitrageHelper.IsStockOnTrading(response.response.EntrustStatus)) continue;//非交易状态，不处理
                    // An order already withdrawn before this call (for example by the checker
                    // thread) is not withdrawn a second time.
                    if (withdrawed) continue;//已经下达过撤单指令了

                    var wrsp = DCC.EntrustData.FutureWithdraw(new FutureWithdrawRequset { ContractCode = response.response.ContractCode, FrontId = response.response.FrontId, Account = ((AlphaTrade)this.MonitorItem.Container).GetAccount(OptionGroupAccountType.期权保证金账户).AccountID, SessionId = response.response.SessionId, OrderRef = response.response.OrderRef, EntrustNo = response.response.EntrustNo, ModelID = "AlphaTrade" }, new TriggerInfos(((AlphaTrade)this.MonitorItem.Container).GetAccount(OptionGroupAccountType.期权保证金账户)) { ModelId = "AlphaTrade", StrategyID = this.MonitorItem.Id.ToString(), TriggerId = Guid.NewGuid().ToString(), TriggerInfo = "ProArb撤单指令" });
                    // A failed withdrawal is only logged. It is not retried, and the record stays
                    // flagged as withdrawn.
                    if (wrsp.HasError)
                    {
                        ((AlphaTrade)this.MonitorItem.Container).LogRegion.AddLog("撤销未完成的对冲单错误：" + response.response.ContractCode + "," + response.response.OrderRef + "," + wrsp.ErrorInfo, HSLogLevel.ERROR);
                    }
                }
            }
            //清除对冲单信息
            BuyData.Init();
            // All three records are reset. MonitorData is one of them, so its reset repeats one of
            // the earlier ones.
            SellData.Init();
            TransferData.Init();
            MonitorData.Init();

        }

        /// <summary>
        /// 对冲期货下单
        /// </summary>
        /// <param name="orderflag">下单标志(主要用于日志记录，比如标记是追单，还是平仓对冲下单)</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HedgingOrder(string orderflag = null)
        {
            try
            {
                // The record comes from tradeStatus. A null result means the status is neither
                // buying, selling nor transferring, and nothing is ordered.
                var data = this.GetTradingHedgingData();
                if (data == null) return;
                // Nothing more is ordered once outstanding plus traded contracts cover the plan.
                if (data.PlanAmount <= (data.OrderAmount + data.BusinessAmount)) return;
                // IsTradeTime returns a nullable bool, and only a true value lets ordering
                // proceed.
                if (Utility.IsTradeTime() != true) return;

                var myTradeStatus = this.tradeStatus;
                // The portfolio is looked up again so that exposure and contract settings changed
                // since the plan calculation take effect.
                Portfolio = ((AlphaTrade)MonitorItem.Container).PortfolioManager.Portfolios.Where(m => m.Id == Portfolio.Id).FirstOrDefault();//重新赋值
                var myHedging = Portfolio;
                var avarBuyAmount = 0.0;
                EntrustBS futureEntrustBS = EntrustBS.卖出;//下单方向	   
                // Here avarBuyAmount holds the portfolio's BuyExposure or SellExposure threshold,
                // not a stock amount.
                if (myTradeStatus == ATPortfolioTradeStatus.Buying)
                {
                    avarBuyAmount = myHedging.HedgingSetting.BuyExposure;
                    futureEntrustBS = EntrustBS.买入;
                }
                else if (myTradeStatus == ATPortfolioTradeStatus.Selling)
                {
                    avarBuyAmount = myHedging.HedgingSetting.SellExposure;
                    futureEntrustBS = EntrustBS.卖出;
                }
                else
                {
                    // During a transfer, ordering is handed to TransferringHedgingOrder only when
                    // the transfer monitor and its target items exist; otherwise the call ends.
                    if (myTradeStatus == ATPortfolioTradeStatus.Transferring && MonitorItem.TransferringMonitor != null && MonitorItem.TransferringMonitor.TargetMonitorItems != null) this.TransferringHedgingOrder();
                    return;
                }
                // Contracts already sent but not yet traded. They are subtracted below so a
                // repeated call does not order the same gap twice.
                var myPlanAmount = data.OrderAmount;
                var actualPlanAmount = 0;
                var myHedgingAmount = 0;
                var tempBaseRatioExposure = MonitorItem.ExposureType == ExposureType.股数法 ?
                    MonitorItem.StandardExposure : TempBaseRatioExposure;//当监控方式为市值是需要重新给基准值赋值，因为基础市值会变
                // The exposure gap, positive when BaseExposure is above the base exposure.
                var hedgingAmount = MonitorItem.BaseExposure - tempBaseRatioExposure;
                if (myTradeStatus == ATPortfolioTradeStatus.Buying)
                {
                    //竞争推进，如果敞口大于0，则计算正常结果.如果敞口为负，敞口比小于等于0
                    if ((avarBuyAmount >= 0 && hedgingAmount >= avarBuyAmount) || avarBuyAmount <= 0 && hedgingAmount >= 0)
                    {
                        myHedgingAmount = ((int)Math.Round(hedgingAmount, MidpointRounding.AwayFromZero)) - myPlanAmount;
                    }
                }
                else
                {
                    //竞争推进，如果敞口小于0，则计算正常结果.如果敞口为正，敞口比大于等于0
                    if ((avarBuyAmount >= 0 && hedgingAmount <= 0) || avarBuyAmount <= 0 && hedgingAmount <= avarBuyAmount)
                    {
                        myHedgingAmount = Math.Abs((int)Math.Round(hedgingAmount, MidpointRounding.AwayFromZero)) - myPlanAmount;
                    }
                }
                // If neither threshold was met the amount stays 0, and so does a gap fully covered
                // by outstanding orders; in both cases nothing is sent.
                if (myHedgingAmount <= 0) return;
                // Only 买套保 is kept; every other configured direction is treated as 卖套保.
                FuturesDirection futuresDirection = data.OrderPara.futureOrder.FutureDirection == FuturesDirection.买套保 ? FuturesDirection.买套保 : FuturesDirection.卖套保;//对冲合约		  
                // Under 卖套保 an order closes an existing position. The position must exist, be
                // non-zero and have the sign that matches the side, otherwise all stock monitoring
                // is stopped. The order is also capped at the position size.
                if (data.FuturesDirection == FuturesDirection.卖套保)
                {
                    ATPortfolioHedgingPosition thedge = this.MonitorItem.HedgingPositions.Where(c => c.ContractCode == data.OrderPara.futureOrder.Code).FirstOrDefault();
                    if (thedge == null)
                    {
                        StopAllStockMonitor();
                        ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：没有可平仓的对冲合约", HSLogLevel.WARN);
                        return;
                    }
                    else
                    {
                        if (thedge.HoldAmount == 0)
                        {
                            ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：没有可平仓的对冲合约", HSLogLevel.WARN);
                            StopAllStockMonitor();
                            return;
                        }
                        //委托方向是卖出而持仓为正，方向不匹配
                        if (data.FuturesEntrustBS == EntrustBS.卖出 && thedge.HoldAmount > 0)
                        {
                            ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：要平仓的合约方向不匹配", HSLogLevel.WARN);
                            StopAllStockMonitor();
                            return;
                        }
                        //委托方向是买入而持仓为负，方向不匹配
                        if (data.FuturesEntrustBS == EntrustBS.买入 && thedge.HoldAmount < 0)
                        {
                            ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：要平仓的合约方向不匹配", HSLogLevel.WARN);
                            StopAllStockMonitor();
                            return;
                        }
                        //委托数量不能超过持仓数量
                        if (data.FuturesEntrustBS == EntrustBS.卖出 && thedge.HoldAmount < 0)
                        {
                            // Example: selling 3 against HoldAmount −2 is cut to 2 contracts.
                            if (myHedgingAmount >= Math.Abs(thedge.HoldAmount))
                            {
                                if (Math.Abs(thedge.HoldAmount) > 0)
                                {
                                    myHedgingAmount = Math.Abs(thedge.HoldAmount);
                                }
                                else
                                {
                                    StopAllStockMonitor();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // The buy side reaches this point only with a positive HoldAmount,
                            // since the mismatch checks above have already returned; the amount is
                            // capped at that holding.
                            if (myHedgingAmount >= thedge.HoldAmount)
                            {
                                if (thedge.HoldAmount > 0)
                                {
                                    myHedgingAmount = thedge.HoldAmount;
                                }
                                else
                                {
                                    StopAllStockMonitor();
                                    return;
                                }
                            }
                        }
                    }
                }

                // Contracts still unplanned for. This is positive here because the check at the
                // top returned when outstanding plus traded already reached the plan.
                actualPlanAmount = data.PlanAmount - data.OrderAmount - data.BusinessAmount;
                if (data.FuturesEntrustBS == EntrustBS.卖出)
                {
                    if (DateTime.Now > SellTime)
                    {
                        // A SellExposure of 0 sends one contract per interval. Otherwise the
                        // amount is capped at what remains, or, if it is below that, at
                        // |SellExposure|. Example: remaining 5, amount 3, SellExposure 2 gives 2.
                        if (myHedging.HedgingSetting.SellExposure == 0)
                        {
                            myHedgingAmount = 1;
                        }
                        else if (myHedgingAmount >= actualPlanAmount)
                        {
                            myHedgingAmount = actualPlanAmount;
                        }
                        else if (myHedgingAmount >= Math.Abs(myHedging.HedgingSetting.SellExposure))
                        {
                            myHedgingAmount = Math.Abs(myHedging.HedgingSetting.SellExposure);
                        }
                        SELLAFENUserContext.Logger.LogInfo($"对冲合约{myHedging.HedgingSetting.SellContractCode},下单数量{myHedgingAmount}");

                        // OrderAmount is reserved before the order is sent, because FutureOrder
                        // posts the entrust on a task and the next call must already see these
                        // contracts as outstanding. FutureOrder gives the reservation back if
                        // there is no valid session, and UpdateHaBalance moves traded contracts
                        // from OrderAmount to BusinessAmount.
                        data.OrderAmount += Math.Abs(myHedgingAmount);
                        FutureOrder(myHedgingAmount, futuresDirection, data.FuturesEntrustBS, true);

                        // Blocks further sell orders until EntrustInterval seconds have passed.
                        SellTime = DateTime.Now.AddSeconds(myHedging.OtherSetting.EntrustInterval);
                    }
                }
                else
                {
                    if (DateTime.Now > BuyTime)
                    {
                        // Buy-side sizing follows the same rules as the sell side, using
                        // BuyExposure and BuyTime.
                        if (myHedging.HedgingSetting.BuyExposure == 0)
                        {
                            myHedgingAmount = 1;
                        }
                        else if (myHedgingAmount >= actualPlanAmount)
                        {
                            myHedgingAmount = actualPlanAmount;
                        }
                        else if (myHedgingAmount >= Math.Abs(myHedging.HedgingSetting.BuyExposure))
                        {
                            myHedgingAmount = Math.Abs(myHedging.HedgingSetting.BuyExposure);
                        }
                        SELLAFENUserContext.Logger.LogInfo($"对冲合约{myHedging.HedgingSetting.BuyContractCode},下单数量{myHedgingAmount}");

                        data.OrderAmount += Math.Abs(myHedgingAmount);
                        FutureOrder(myHedgingAmount, futuresDirection, data.FuturesEntrustBS, true);

                        BuyTime = DateTime.Now.AddSeconds(myHedging.OtherSetting.EntrustInterval);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing portfolio, are logged and swallowed, so the next
                // call simply tries again.
                SELLAFENUserContext.Logger.LogError("ATHedgingMonitor 期货对冲下单错误：" + ex.ToString());
            }
            finally { }
        }
        

        /// <summary>
        /// 计算多个组合移仓的总的对冲数
        /// </summary>
        /// <param name="monitor">股票交易监控</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CalculateTranferPlanAmount(ATTradeMonitor monitor)
        {
            // Transfer counterpart of CalculatePlanAmount. The stock value comes from the transfer
            // monitor's SellMonitorItems using (PlanAmount + OverlapAmount) × BasePrice, and the
            // plan is always computed the sell way (stock contracts − gap, clamped at 0). It
            // neither builds OrderPara nor subscribes quotes, and it needs
            // MonitorItem.TransferringMonitor to be set.
            _totalOrderBalance = 0;
            ATHegdingData hedging = GetHedingData(monitor);
            this.Portfolio = ((AlphaTrade)monitor.Container).PortfolioManager.Portfolios.First(m => m.Id == MonitorItem.Id);
            double hedgingAmount = 0;
            //给多组合对冲用的基准敞口
            double tempBaseRatioExposure = MonitorItem.ExposureType == ExposureType.股数法 ? MonitorItem.StandardExposure : MonitorItem.BaseMarketValue / MonitorItem.IndexBasePrice /MonitorItem.Index.Multiplier * MonitorItem.StandardExposure/100;
            TempBaseRatioExposure = tempBaseRatioExposure;
            //采用市值法时，股票敞口基础值为要配对的组合持仓市值,而不是监控辅助设置的值
            double avarBuyAmount = 0;//股票买入总金额
            var dic = monitor.MonitorItems.ToDictionary(key => key.StockCode);
            foreach (var detail in this.Portfolio.Details)
            {
                ATTradeMonitorItem moni = this.MonitorItem.TransferringMonitor.SellMonitorItems.Where(m => m.StockCode == detail.StockCode).FirstOrDefault();

                if (moni != null)
                {
                    // Example: PlanAmount 300 plus OverlapAmount 100 at BasePrice 10 adds 4,000 to
                    // the stock value.
                    avarBuyAmount += (moni.PlanAmount + moni.OverlapAmount) * detail.BasePrice;
                }
            }

            hedging.FuturesDirection = this.Portfolio.HedgingSetting.SellDirection;
            hedging.FuturesEntrustBS = EntrustBS.卖出;
            hedgingAmount = this.MonitorItem.BaseExposure - tempBaseRatioExposure;//计算当前敞口
            var avarAmount = this.MonitorItem.ExposureType == ExposureType.股数法 ? avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice
                   : avarBuyAmount / Portfolio.Index.Multiplier / Portfolio.IndexBasePrice * (1 - this.MonitorItem.StandardExposure / 100);
            // As in the selling case: a stock value of 6,000,000 / 200 / 4000 = 7.5; minus a gap
            // of 2 gives 5.5, which rounds to 6.
            hedging.PlanAmount = (int)Math.Max(Math.Round(avarAmount - hedgingAmount, MidpointRounding.AwayFromZero), 0);//计算对冲单下单数量自动转换为int
            ATPortfolioHedgingPosition hedge = monitor.ParentMonitor.HedgingPositions.Where(m => m.ContractCode == this.Portfolio.HedgingSetting.SellContractCode).FirstOrDefault();

            if (hedging.PlanAmount < 0) { hedging.PlanAmount = 0; }
            return hedging.PlanAmount;
        }


        /// <summary>
        /// 对冲期货下单机移仓
        /// </summary>
        /// <param name="orderflag">下单标志(主要用于日志记录，比如标记是追单，还是平仓对冲下单)</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TransferringHedgingOrder(string orderflag = null)
        {
            try
            {
                // Moves hedge contracts from this portfolio to the transfer target instead of
                // sending a futures order. No SellTime throttle applies here, so each call can
                // move contracts while TransferData's plan has room.
                if (Utility.IsTradeTime() != true) return;
                var data = this.GetTradingHedgingData();
                if (data == null) return;
                var sellhedgingPortfolio = ((AlphaTrade)MonitorItem.Container).PortfolioManager.Portfolios.First(m => m.Id == MonitorItem.Id);
                var myHedging = ((AlphaTrade)MonitorItem.Container).PortfolioManager.Portfolios.First(m => m.Id == MonitorItem.TransferringMonitor.BuyPortfolio.Id);
                Portfolio = ((AlphaTrade)MonitorItem.Container).PortfolioManager.Portfolios.First(m => m.Id == MonitorItem.Id);//重新赋值
                var result = Portfolio;
                var avarBuyAmount = 0.0;
                #region 计算下单信息
                // The sell exposure threshold of this portfolio drives the transfer test.
                avarBuyAmount = result.HedgingSetting.SellExposure;
                TransferData.FuturesEntrustBS = EntrustBS.卖出;
                var actualPlanAmount = 0;
                var myHedgingAmount = 0;

                //当监控方式为市值是需要重新给基准值赋值，因为基础市值会变.
                var tempBaseRatioExposure = MonitorItem.ExposureType == ExposureType.股数法 ? MonitorItem.StandardExposure : TempBaseRatioExposure;
                var hedgingAmount = MonitorItem.BaseExposure - tempBaseRatioExposure;
                // Values up to 1e-8 count as non-positive. A SellExposure of exactly 0 therefore
                // takes the second test, which requires the gap to be at or below 0. Unlike
                // HedgingOrder, outstanding OrderAmount is not subtracted.
                if ((avarBuyAmount >= 0.00000001 && hedgingAmount <= 0) || avarBuyAmount <= 0.00000001 && hedgingAmount <= avarBuyAmount)
                {
                    myHedgingAmount = Math.Abs((int)Math.Round(hedgingAmount, MidpointRounding.AwayFromZero));
                }
                //如果下单量小于0 说明敞口不足  不需要下单
                if (myHedgingAmount <= 0)
                {
                    return;
                }
                FuturesDirection futuresDirection = sellhedgingPortfolio.HedgingSetting.SellDirection;

                // Only a 卖套保 setting checks the existing sell-contract position. A missing or zero
                // position stops the transfer's stock monitoring instead of calling
                // StopAllStockMonitor.
                if (futuresDirection == FuturesDirection.卖套保)
                {
                    ATPortfolioHedgingPosition hedge = this.MonitorItem.HedgingPositions.Where(c => c.ContractCode == sellhedgingPortfolio.HedgingSetting.SellContractCode).FirstOrDefault();
                    if (hedge == null)
                    {
                       
                        this.MonitorItem.TransferringMonitor.AllStockNeedStop = true;
                        ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：没有可平仓的对冲合约", HSLogLevel.WARN);
                        return;
                    }
                    else
                    {
                        if (hedge.HoldAmount == 0)
                        {
                            this.MonitorItem.TransferringMonitor.AllStockNeedStop = true;
                            return;
                        }
                        //委托数量不能超过持仓数量
                        if (myHedgingAmount >= Math.Abs(hedge.HoldAmount))
                        {
                            if (Math.Abs(hedge.HoldAmount) > 0)
                            {
                                myHedgingAmount = Math.Abs(hedge.HoldAmount);
                            }
                            else//不再继续开仓
                            {
                                this.MonitorItem.TransferringMonitor.AllStockNeedStop = true;
                                ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("监控停止：由于组合的下单量为0因此不能继续开仓合约" + sellhedgingPortfolio.HedgingSetting.SellContractCode, HSLogLevel.WARN);
                                return;
                            }
                        }
                    }
                }
                #endregion
                // Contracts still left in the transfer plan. When none are left, nothing moves.
                actualPlanAmount = TransferData.PlanAmount - TransferData.OrderAmount - TransferData.BusinessAmount;
                if(actualPlanAmount<=0)
                {
                    return;
                }
                // EntrustBS was set to 卖出 above, so this branch always runs.
                if (TransferData.FuturesEntrustBS == EntrustBS.卖出)
                {
                    // Same sizing as HedgingOrder: one contract at zero exposure, otherwise capped
                    // at what remains or at |SellExposure|.
                    if (result.HedgingSetting.SellExposure == 0)
                    {
                        myHedgingAmount = 1;
                    }
                    else if (myHedgingAmount >= actualPlanAmount)
                    {
                        myHedgingAmount = actualPlanAmount;
                    }
                    else if (myHedgingAmount >= Math.Abs(result.HedgingSetting.SellExposure))
                    {
                        myHedgingAmount = Math.Abs(result.HedgingSetting.SellExposure);
                    }
                    SELLAFENUserContext.Logger.LogInfo($"对冲合约{sellhedgingPortfolio.HedgingSetting.SellContractCode},下单数量{myHedgingAmount}");

                    // The contracts change hands in the bookkeeping below; no entrust request is
                    // made for a transfer.
                    UpdatePosition(sellhedgingPortfolio, myHedgingAmount);
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError("ATHedgingMonitor 期货对冲下单错误：" + ex.ToString());
            }
            finally { }
        }

        /// <summary>
        /// 修改合约
        /// </summary>
        /// <param name="portfolio">组合</param>
        /// <param name="amount">下单数量</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdatePosition(ATPortfolio portfolio, int amount)
        {
            // Moves amount contracts of the sell contract from the target portfolio's position to
            // this portfolio's position and refreshes both holdings, market values and totals.
            // First throws if either portfolio lacks a position on that contract.
            var targetPostion = MonitorItem.TransferringMonitor.TargetPortfolio.HedgingPositions.Where(c => c.ContractCode == portfolio.HedgingSetting.SellContractCode).First();
            var sellPosition = this.MonitorItem.HedgingPositions.Where(c => c.ContractCode == portfolio.HedgingSetting.SellContractCode).First();
            var sellAmount = sellPosition.HoldAmount;
            var targetAmount = targetPostion.HoldAmount;
            // Example: this HoldAmount −5, target −2 and amount 3 give this −2 and target −5.
            sellAmount += amount;
            targetAmount -= amount;

            // The market value is contracts × last price × multiplier and is negated when the
            // holding is negative, so it comes out non-negative. Example: −2 × 4000 × 200 =
            // −1,600,000, stored as 1,600,000.
            sellPosition.MarketValue = sellAmount * QuoteHelper.GetLastPrice(sellPosition.ContractCode, sellPosition.MarketCode) * MonitorItem.Index.Multiplier;
            if(sellAmount < 0)
            {
                sellPosition.MarketValue = -sellPosition.MarketValue;
            }
            targetPostion.MarketValue = targetAmount * QuoteHelper.GetLastPrice(targetPostion.ContractCode, targetPostion.MarketCode) * MonitorItem.Index.Multiplier;
            if (targetAmount < 0)
            {
                targetPostion.MarketValue = -targetPostion.MarketValue;
            }

            sellPosition.HoldAmount = sellAmount;
            targetPostion.HoldAmount = targetAmount;

            // Both portfolios' hedge totals are recomputed from all their positions, not adjusted
            // by the moved amount.
            MonitorItem.HedgingAmount = MonitorItem.HedgingPositions.Sum(m => m.HoldAmount);
            MonitorItem.TransferringMonitor.TargetPortfolio.HedgingAmount = MonitorItem.TransferringMonitor.TargetPortfolio.HedgingPositions.Sum(m => m.HoldAmount);

            MonitorItem.HedgingMarketValue = MonitorItem.HedgingPositions.Sum(m => m.MarketValue);
            MonitorItem.TransferringMonitor.TargetPortfolio.HedgingMarketValue = MonitorItem.TransferringMonitor.TargetPortfolio.HedgingPositions.Sum(m => m.MarketValue);
            // A transfer counts as traded at once, so BusinessAmount grows without passing through
            // OrderAmount.
            TransferData.BusinessAmount += amount;

            if (TransferData.PlanAmount != 0) TransferData.ProgressBarValue = (double)TransferData.BusinessAmount / (double)TransferData.PlanAmount;
            FutureEntrustQueryResponse sellEntrut = new FutureEntrustQueryResponse();
            FutureEntrustQueryResponse buyEntrust = new FutureEntrustQueryResponse();

            // Both monitor items get their UpdatePosition call with new, empty query responses
            // rather than real order reports.
            MonitorItem.UpdatePosition(sellEntrut, buyEntrust);
            if (MonitorItem.TransferringMonitor.TargetPortfolio != null)
            {
                MonitorItem.TransferringMonitor.TargetPortfolio.UpdatePosition(sellEntrut, buyEntrust);
            }
        }

        /// <summary>
        /// 更新行情快照
        /// </summary>
        /// <param name="quote">行情快照</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateSnapshot(QuoteSnapshot quote)
        {
            // Applies a quote to any record whose contract matches. TransferData shares the sell
            // contract, so one quote can update both SellData and TransferData. ChangePct is
            // divided by 100 to give a fraction, so 1.25 becomes 0.0125.
            if (quote.ProdCode == this.BuyData.ContractCode)
            {
                this.BuyData.LastPrice = (double)quote.LastPrice;
                this.BuyData.PriceChangeRatio = (double)quote.ChangePct / 100;
            }
            if (quote.ProdCode == this.SellData.ContractCode)
            {
                this.SellData.LastPrice = (double)quote.LastPrice;
                this.SellData.PriceChangeRatio = (double)quote.ChangePct / 100;
            }
            if (quote.ProdCode == this.TransferData.ContractCode)
            {
                this.TransferData.LastPrice = (double)quote.LastPrice;
                this.TransferData.PriceChangeRatio = (double)quote.ChangePct / 100;
            }

            var myPosition = this.MonitorItem.HedgingPositions.Where(m => m.ContractCode == quote.ProdCode).FirstOrDefault();
            if (myPosition != null)
            {
                // The position keeps its sign here: contracts × last price × multiplier. The
                // portfolio total is then summed again over all positions.
                myPosition.MarketValue = (double)quote.LastPrice * myPosition.HoldAmount * this.MonitorItem.Index.Multiplier;
                MonitorItem.HedgingMarketValue = MonitorItem.HedgingPositions.Sum(m => m.MarketValue);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ATHegdingData GetHedingData(ATTradeMonitor monitor)
        {
            // Any monitor that is neither buying nor selling maps to TransferData.
            if (monitor is ATBuyingMonitor)
            {
                return this.BuyData;
            }
            else if (monitor is ATSellingMonitor)
            {
                return this.SellData;
            }
            else
            {
                return this.TransferData;
            }
        }

        /// <summary>
        /// 根据当前Tab状态得到对冲数据
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ATHegdingData GetCurrentData()
        {
            // Picks the record by the displayed tab, falling back to BuyData for any other status.
            // Only CanStartOrder uses it.
            switch (this.MonitorItem.TabItemStatus)
            {
                case ATPortfolioTradeStatus.Buying:
                    return this.BuyData;
                case ATPortfolioTradeStatus.Selling:
                    return this.SellData;
                case ATPortfolioTradeStatus.Transferring:
                    return this.TransferData;
                default:
                    return this.BuyData;
            }
        }

        /// <summary>
        /// 根据实际交易状态得到对冲数据
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ATHegdingData GetTradingHedgingData()
        {
            // Picks the record by tradeStatus and returns null for any other status. Every caller
            // returns early on null.
            switch (this.tradeStatus)
            {
                case ATPortfolioTradeStatus.Buying:
                    return this.BuyData;
                case ATPortfolioTradeStatus.Selling:
                    return this.SellData;
                case ATPortfolioTradeStatus.Transferring:
                    return this.TransferData;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 设置当前显示的交易对冲数据
        /// </summary>
        /// <param name="tabstatus"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetHedgingData(ATPortfolioTradeStatus tabstatus)
        {
            // Any other status leaves MonitorData unchanged.
            switch (tabstatus)
            {
                case ATPortfolioTradeStatus.Buying:
                    this.MonitorData = this.BuyData;
                    break;
                case ATPortfolioTradeStatus.Selling:
                    this.MonitorData = this.SellData;
                    break;
                case ATPortfolioTradeStatus.Transferring:
                    this.MonitorData = this.TransferData;
                    break;
            }
        }

        /// <summary>
        /// 行情处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="quote"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot quote)
        {
            // The snapshot is always applied. When IsTradeTime is false or null, FutureNeedStop is
            // raised and the checker thread is cancelled.
            this.UpdateSnapshot(quote);
            if (Utility.IsTradeTime() != true)
            {
                this.FutureNeedStop = true;
                _tokenSource.Cancel();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void FutureOrder(int amount, FuturesDirection futuresDirection, EntrustBS entrustBS, bool isNeedRedeem, string orderflag = null)
        {
            // Sends one futures entrust. The contract is chosen from entrustBS, and the price
            // comes from the current snapshot, the order's handicap and its offset. The call to
            // the entrust service runs on a pool task, so the caller is not blocked. On success
            // the order is registered with InsertOrder and subscribed for reports, which later
            // reach UpdateResponse.
            ATHegdingData data = GetTradingHedgingData();
            if (data == null) return;
            // A null IsTradeTime, logged as holiday or break time, cancels the order and returns
            // the contracts HedgingOrder reserved in OrderAmount.
            if (!Utility.IsTradeTime().HasValue)
            {
                ((AlphaTrade)this.MonitorItem.Container).LogRegion.AddLog("下单失败，当前有节假日、午休等无效交易时段", HSLogLevel.WARN);
                data.OrderAmount -= Math.Abs(amount);
                return;
            }
            var request = new FutureEntrustRequest();
            if (entrustBS == EntrustBS.买入)
            {
                request.ContractCode = Portfolio.HedgingSetting.BuyContractCode;
            }
            else
            {
                request.ContractCode = Portfolio.HedgingSetting.SellContractCode;
            }
            request.EntrustAmount = Math.Abs(amount);
            request.FuturesDirection = futuresDirection;
            request.EntrustBS = entrustBS;
            var handicap = ArbitrageHelper.ConvertFutureHandicap(data.OrderPara.futureOrder.handicap);
            var stock = QuoteHelper.GetSnapshot(request.ContractCode, Constants.FUTURE_EXCHANGE_TYPE);

            if (request.EntrustBS == EntrustBS.卖出)
            {
                // ArbitrageHelper.GetEntrustPrice derives the price for the given side from the
                // snapshot, the converted handicap and the configured offset.
                request.EntrustPrice = ArbitrageHelper.GetEntrustPrice(stock, EntrustBS.卖出, handicap, data.OrderPara.futureOrder.Offset);

            }
            else
            {
                request.EntrustPrice = ArbitrageHelper.GetEntrustPrice(stock, EntrustBS.买入, handicap, data.OrderPara.futureOrder.Offset);
            }
            Task.Factory.StartNew(() =>
            {
                SELLAFENUserContext.Logger.LogInfo($"开仓合约{request.ContractCode},下单数量{request.EntrustAmount},方向是{request.EntrustBS},下单价格{request.EntrustPrice},PL方向为{request.FuturesDirection}");
                request.ModelID = "AlphaTrade";
                request.Account = ((QCControl)Container).GetAccount(OptionGroupAccountType.期权保证金账户).AccountID;
                request.ExchangeType = Constants.FUTURE_EXCHANGE_TYPE;
                FutureEntrustResponse r = DCC.EntrustData.FutuEntrust(
                    request
                    , new TriggerInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.期权保证金账户)
                    )
                    {
                        ModelId = "AlphaTrade",
                        StrategyID = MonitorItem.Id.ToString(),
                        TriggerId = Guid.NewGuid().ToString(),
                        TriggerInfo = "ProArb完成自动对冲"
                    }, true);
                // A rejected entrust is logged and stops all stock monitoring.
                // StopAllStockMonitor's 300 ms sleep happens on this task.
                if (r.HasError)
                {
                    ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog(r.ErrorInfo, HSLogLevel.WARN);
                    StopAllStockMonitor();
                }
                else
                {
                    // A placeholder report with status 正在委托 is built from the returned keys, so
                    // the order is tracked, and becomes eligible for the remedy-time check, before
                    // its first real report arrives.
                    FutureEntrustQueryResponse rsp = new FutureEntrustQueryResponse();
                    rsp.ContractCode = request.ContractCode;
                    rsp.OrderRef = r.OrderRef;
                    rsp.FrontId = r.FrontId;
                    rsp.SessionId = r.SessionId;
                    rsp.EntrustStatus = EntrustStatus.正在委托;
                    // The order is inserted before subscribing, so the first report pushed for
                    // this key finds its record in Responses.
                    var info = this.InsertOrder(rsp, isNeedRedeem);
                    //订阅key，回报推送适用
                    DCC.EntrustData.AddSubscriber(ArbitrageHelper.GetFutureKey(r), this, EntrustKeyType.SingleKey);
                    SELLAFENUserContext.Logger.LogInfo($"对冲订单key:{orderflag},下单数量{request.EntrustAmount},下单价格{request.EntrustPrice}");
                }
            });
        }

        /// <summary>
        /// 插入单个订单
        /// </summary>
        /// <param name="response">需要插入的订单</param>
        /// <param name="isNeedRedeem">是否撤单重报</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        FutureEntrustInfo InsertOrder(FutureEntrustQueryResponse response, bool isNeedRedeem)
        {
            // Adds or refreshes the record for an order under its key. An existing record only
            // gets the new response, keeping its flags and EntrustTime. A new record takes
            // isNeedRedeem, EntrustTime now and a WithdrwaTime one day ahead. The key is also
            // added to FutureIdOrders.
            string key = ArbitrageHelper.GetFutureKey(response);
            FutureEntrustInfo r = new FutureEntrustInfo();
            lock (_syncObj)
            {
                if (Responses.TryGetValue(key, out r))
                {
                    r.response = response;
                }
                else
                {
                    r = new FutureEntrustInfo();
                    r.Key = ArbitrageHelper.GetFutureKey(response);
                    r.IsNeedReedem = isNeedRedeem;
                    r.response = response;
                    r.EntrustTime = DateTime.Now;
                    r.WithdrwaTime = DateTime.Now.AddDays(1);
                    Responses.Add(r.Key, r);
                }

                if (!FutureIdOrders.Contains(key)) FutureIdOrders.Add(key);
            }

            return r;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void InitMonitor()
        {
            // The old token is cancelled before the new one is made, so an earlier checker thread
            // exits instead of running alongside the new one. Responses is left untouched here.
            _tokenSource.Cancel();
            this.FutureNeedStop = false;
            //由于撤单需要等待一段时间，所以最好不要清除掉请求响应信息
            _tokenSource = new CancellationTokenSource();
            CheckOrderStatus();//这里要根据下单时间检查订单是否应该撤销
        }

        /// <summary>
        /// 处理下单回报
        /// </summary>
        /// <param name="response"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateResponse(FutureEntrustQueryResponse response)
        {
            // Handles an order report. Reports whose key is not in Responses are ignored. Amounts
            // and positions are updated outside the lock. During trading time, an unfinished order
            // that is not a 废单 and was withdrawn with IsNeedReedem set is re-ordered for its
            // untraded remainder in the same direction. Example: 5 entrusted with 2 traded
            // re-orders 3.
            string key = ArbitrageHelper.GetFutureKey(response);
            SELLAFENUserContext.Logger.LogInfo(string.Format("[PH]对冲回报，OrderRef={0}, Status={1},惜时{2},{3},{4}"
                    , response.OrderRef
                    , response.EntrustStatus
                    , response.EntrustTime
                    , response.ContractCode
                    , response.BusinessAmount
                    ));
            FutureEntrustInfo info;
            lock (_syncObj)
            {
                // Only the lookup is under the lock; the record itself is then changed without it.
                Responses.TryGetValue(key, out info);
            }
            if (info != null)
            {
                SELLAFENUserContext.Logger.LogInfo("回报的更新信息");
                UpdateHaBalance(info, response);//更新回报数据
                SELLAFENUserContext.Logger.LogInfo("完成回报的更新信息");
            }
            else
            {
                return;
            }
            //如果不在交易时间，只处理数据，不再进行撤单处理
            if (Utility.IsTradeTime() == true)
            {
                if (!ArbitrageHelper.IsFutuEntrustFinished(response))//委托还没有完成
                {
                    if (response.EntrustStatus == EntrustStatus.正在委托 && response.EntrustStatus == EntrustStatus.全撤)
                    {
                        StopAllStockMonitor();
                    }
                    else if (response.EntrustStatus != EntrustStatus.废单)
                    {
                        //已下过撤单指令并需要重新下单则追单
                        if (info.IsWithdrawed && info.IsNeedReedem)
                        {
                            // The re-order passes isNeedRedeem true, so the new order can in turn
                            // be withdrawn and re-ordered by the checker.
                            FutureOrder(response.EntrustAmount - response.BusinessAmount, response.FuturesDirection, response.EntrustBS, true, "ReOrder");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理下单回报
        /// </summary>
        /// <param name="info"></param>
        /// <param name="after"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateHaBalance(FutureEntrustInfo info, FutureEntrustQueryResponse after )
        {
            try
            {
                // Applies the change between the previous report stored in info.response and the
                // new one. Example: traded 1 before and 3 now moves 2 contracts from OrderAmount
                // to BusinessAmount and adds the balance difference to _totalOrderBalance.
                // BusinessPrice is balance / traded contracts / multiplier, so 2,400,000 over 3
                // contracts at multiplier 200 gives 4000.
                var data = this.GetTradingHedgingData();
                if (data == null) return;
                if (after.EntrustBS == EntrustBS.买入)
                    data.FuturesEntrustBS = EntrustBS.买入;
                else
                    data.FuturesEntrustBS = EntrustBS.卖出;

                string key = ArbitrageHelper.GetFutureKey(after);
                data.OrderAmount = data.OrderAmount + info.response.BusinessAmount - after.BusinessAmount;
                data.BusinessAmount = data.BusinessAmount - info.response.BusinessAmount + after.BusinessAmount;
                _totalOrderBalance += after.BusinessBalance - info.response.BusinessBalance;
                data.BusinessPrice = data.BusinessAmount > 0 ? _totalOrderBalance / data.BusinessAmount / Portfolio.Index.Multiplier : 0;
                data.ProgressBarValue = (double)data.BusinessAmount / (double)data.PlanAmount;
                // Holdings are updated from the same before/after pair, so only the newly traded
                // contracts count.
                UpdateHoldPosition(info.response, after);
                MonitorItem.UpdatePosition(info.response, after);//更新持仓
                // The new report is stored last, so the next report's difference is measured
                // against this one.
                info.response = after;
            }
            catch (Exception)
            {
                // Any exception is swallowed after a debug message, and info.response then stays
                // at its previous report.
                System.Diagnostics.Debug.WriteLine("对冲下单返回侧无订单");
            }
        }


        /// <summary>
        /// 更新持仓
        /// </summary>
        /// <param name="before">委托中的回报</param>
        /// <param name="after"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateHoldPosition(FutureEntrustQueryResponse before, FutureEntrustQueryResponse after)
        {
            // Adds the newly traded contracts (after minus before) to the position on the report's
            // contract, creating a zero position first if none exists. With EntrustBS.卖出 under
            // either direction the quantity is added; with 买入 under 卖套保, and in every other case,
            // it is subtracted. Example: a sell report going from 1 to 3 traded adds 2.
            var position = this.MonitorItem.HedgingPositions.Where(h => h.ContractCode == after.ContractCode).FirstOrDefault();
            if (position == null)
            {
                ATPortfolioHedgingPosition ad = new ATPortfolioHedgingPosition();
                ad.ContractCode = before.ContractCode;
                ad.EntrustBS = before.EntrustBS;
                ad.HoldAmount = 0;
                ad.MarketCode = Constants.FUTURE_EXCHANGE_TYPE;
                ad.MarketValue = 0;
                MonitorItem.HedgingPositions.Add(ad);
                position = ad;
            }
            if (after.EntrustBS == EntrustBS.卖出 && after.FuturesDirection == FuturesDirection.买套保)
            {
                position.HoldAmount += after.BusinessAmount - before.BusinessAmount;
            }
            else if (after.EntrustBS == EntrustBS.买入 && after.FuturesDirection == FuturesDirection.卖套保)
            {
                position.HoldAmount -= after.BusinessAmount - before.BusinessAmount;
            }
            else if (after.EntrustBS == EntrustBS.卖出 && after.FuturesDirection == FuturesDirection.卖套保)
            {
                position.HoldAmount += after.BusinessAmount - before.BusinessAmount;
            }
            else
            {
                position.HoldAmount -= (after.BusinessAmount - before.BusinessAmount);
            }
        }

        /// <summary>
        /// 停止股票交易监控
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void StopAllStockMonitor()
        {
            // The stop flag follows MonitorItem.TradeStatus, not this item's tradeStatus; in any
            // status other than buying or selling, only the log entry is written.
            if (MonitorItem.TradeStatus == ATPortfolioTradeStatus.Buying)
            {
                MonitorItem.BuyingMonitor.AllStockNeedStop = true;
            }
            else if (MonitorItem.TradeStatus == ATPortfolioTradeStatus.Selling)
            {
                MonitorItem.SellingMonitor.AllStockNeedStop = true;
            }
            ((AlphaTrade)MonitorItem.Container).LogRegion.AddLog("对冲下单停止，停止股票监控", HSLogLevel.INFO);
            // The 300 ms sleep blocks whichever thread called this: the HedgingOrder caller, the
            // order task or the report handler.
            Thread.Sleep(300);
            _bContinue = false;
        }

        /// <summary>
        /// 检查下单状态
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckOrderStatus()
        {
            //如果不在交易时间，不进行检查
            if (Utility.IsTradeTime() != true) return;
            // A new thread is started on each call, and only during trading time. The token is
            // read before the thread starts, so replacing _tokenSource later does not affect a
            // running thread; only cancelling the source it was created from does.
            Thread thread;
            if (FutureNeedStop)
            {
                _tokenSource.Cancel();
            }
            var token = _tokenSource.Token;
            thread = new Thread(() => CheckOrderStatusFun(token));//新开线程做对冲检查
            thread.Start();
        }

        /// <summary>
        /// 撤销对冲单
        /// </summary>       
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckOrderStatusFun(CancellationToken token)
        {
            //如果是取消检查动作，不再处理
            while (token.IsCancellationRequested == false)
            {
                // Loops until the token is cancelled. Each pass copies Responses under the lock,
                // then withdraws every unfinished, on-trading order that is not yet withdrawn once
                // EntrustTime plus OrderPara.FutureWithdrawRemedyTime milliseconds have passed,
                // provided StopOrderFlag is true. Example: a remedy time of 3000 with an order
                // placed at 10:00:00 makes it eligible from 10:00:03.
                List<FutureEntrustInfo> responses = new List<FutureEntrustInfo>();
                lock (_syncObj)
                {
                    responses = Responses.Values.ToList();
                }

                //只在交易时间内进行检查
                if (Utility.IsTradeTime() != true)
                {
                    continue;
                }
                var data = this.GetTradingHedgingData();
                if (data == null || data.OrderPara == null)
                {
                    // Without a trading record or its OrderPara the thread ends for good; a new
                    // one starts only when InitMonitor runs again.
                    return;
                }
                foreach (var response in responses)
                {
                    #region 撤单时备检查
                    // The remedy time comes from the record of the current trading status and
                    // applies to every tracked order, whichever side it was placed for.
                    DateTime _removertimecalc = response.EntrustTime.AddMilliseconds(data.OrderPara.FutureWithdrawRemedyTime);
                    if (DateTime.Now >= _removertimecalc)
                    {
                        if (!ArbitrageHelper.IsFutuEntrustFinished(response.response))
                        {
                            if (response.IsWithdrawed) continue;//已经下达过撤单指令了
                            if (StopOrderFlag == false) continue;
                            if (ArbitrageHelper.IsStockOnTrading(response.response.EntrustStatus) == false) continue;//非交易状态，不处理
                            // Both flags are set before the withdraw request, so the cancel report
                            // that follows makes UpdateResponse re-order the untraded remainder.
                            response.IsWithdrawed = true;
                            response.IsNeedReedem = true;//标记为重新下单
                            var wrsp = DCC.EntrustData.FutureWithdraw(new FutureWithdrawRequset { ContractCode = response.response.ContractCode, FrontId = response.response.FrontId, SessionId = response.response.SessionId, OrderRef = response.response.OrderRef, EntrustNo = response.response.EntrustNo, Account = ((AlphaTrade)this.Container).GetAccount(OptionGroupAccountType.期权保证金账户).AccountID, ModelID = "AlphaTrade" }, new TriggerInfos(((AlphaTrade)this.MonitorItem.Container).GetAccount(OptionGroupAccountType.期权保证金账户)) { ModelId = "AlphaTrade", StrategyID = this.MonitorItem.Id.ToString(), TriggerId = Guid.NewGuid().ToString(), TriggerInfo = "ProArb撤单指令" });
                            if (wrsp.HasError)
                            {
                                ((AlphaTrade)this.MonitorItem.Container).LogRegion.AddLog("撤销订单错误：" + response.response.ContractCode + "," + response.response.OrderRef + "," + wrsp.ErrorInfo, HSLogLevel.ERROR);
                            }
                            else
                                SELLAFENUserContext.Logger.LogInfo("撤销订单，合约" + response.response.ContractCode);
                        }
                    }
                    #endregion


                }
                // A 1 ms pause between passes.
                System.Threading.Thread.Sleep(1);//无须休息太长时间，保持执行效率

            }

        }

        public void Dispose()
        {
            // Detaches the quote handler added in SetMonitorItem and calls Subscribe with an empty
            // code list for this item under SubscribeType.Normal, the type CalculatePlanAmount
            // subscribes with.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.Subscribe(new List<QuoteCode> { }, this, SubscribeType.Normal);
        }

        /// <summary>
        /// 解除退订订阅
        /// </summary>  
        /// <param name="portfolio"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Unsubscribe(ATPortfolio portfolio)
        {
            //解除和自己的订阅
            QuaberixContext.QuoteAdapter.Subscribe(portfolio.HedgingSetting.BuyContractCode, portfolio.Index.ContractMarket, SubscribeType.Unsubscribe,SubscribeType.Portfolio);
            // Together with the call above, this removes the portfolio-type subscriptions for the
            // buy and sell contracts on the index's ContractMarket and for the index itself on its
            // MarketCode.
            QuaberixContext.QuoteAdapter.Subscribe(portfolio.HedgingSetting.SellContractCode, portfolio.Index.ContractMarket, SubscribeType.Unsubscribe, SubscribeType.Portfolio);
            QuaberixContext.QuoteAdapter.Subscribe(portfolio.Index.IndexCode, portfolio.Index.MarketCode, SubscribeType.Unsubscribe, SubscribeType.Portfolio);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ATHedgingMonitorItem()
            : base()
        {
            // Lock objects and a token source are created here, so the Cancel calls in InitMonitor
            // and StopHedgingMonitor always have a source. BuyTime and SellTime start at now, so
            // the first hedge order can go out as soon as HedgingOrder runs.
            _bContinue = true;
            _lockObj = new object();
            _syncObj = new object();
            _contractCode = null;
            _tokenSource = new CancellationTokenSource();
            _totalOrderBalance = 0;
            hasmidprice = true;
            BuyTime = System.DateTime.Now;
            SellTime = System.DateTime.Now;
            BuyWithdrawTime = System.DateTime.Now;
            SellWithdrawTime = System.DateTime.Now;
            FutureNeedStop = false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateResponse(QueryResponse response)
        {
            // Entry point for pushed order reports registered through AddSubscriber in
            // FutureOrder. The cast throws InvalidCastException for any other report type.
            this.UpdateResponse((FutureEntrustQueryResponse)response);
        }
        /// <summary>
        /// Error responses are not handled; only status reports through UpdateResponse change
        /// state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateErrorResponse(ErrorResponse error)
        {
        }
    }
}
