/*
 * Tracks one ETF arbitrage task as a bindable region: it holds the task's trade legs and running
 * money figures, places basket stock orders, fund orders and apply/redeem orders, and moves
 * through ETFTradeStatus as legs finish. Each stock or fund order is wrapped in a WithdrawInfo and
 * handed to the shared withdraw manager. The manager calls Withdraw_OnError with order updates,
 * which feed balances and fees, and Withdraw_OnFinish when an order is done. Withdraw_OnFinish
 * counts finished legs against TargetFinishAmount and, once they match, closes the step and may
 * chain apply or redeem. Apply/redeem fills reach UpdateResponse, which may start the closing sell
 * leg and starts a repeating profit estimate.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SELLAFEN.ETFArbitrage
{
    public partial class ETFTradeMonitorItem : Region, IUpdateResponse
    {
        public delegate void TradeStatusChangedHandler(Object sender, ETFTradeStatus e);
        /// <summary>
        /// Raised from the ETFTradeStatus setter after every assignment, with the new status; the
        /// invocation does not compare old and new, so assigning the same status still raises it.
        /// </summary>
        public event TradeStatusChangedHandler StatusChanged;

        /// <summary>
        /// Parsed with int.Parse as the BatchNo of every stock and fund order, so it must hold a
        /// whole number in Int32 range or StockTrade and ETFTrade throw; it also becomes the
        /// WithdrawInfo key.
        /// </summary>
        public String TradeKey { get { return GetValue(() => TradeKey); } set { SetValue(() => TradeKey, value); } }
        public ETFTradeDetails TradeItem { get { return GetValue(() => TradeItem); } set { SetValue(() => TradeItem, value); } }
        public DateTime TriggerTime { get { return GetValue(() => TriggerTime); } set { SetValue(() => TriggerTime, value); } }
        public String ETFCode { get { return GetValue(() => ETFCode); } set { SetValue(() => ETFCode, value); } }
        public String Market { get { return GetValue(() => Market); } set { SetValue(() => Market, value); } }
        public ETFTtradeDirection Direction { get { return GetValue(() => Direction); } set { SetValue(() => Direction, value); } }
        public Int32 TradeAmount { get { return GetValue(() => TradeAmount); } set { SetValue(() => TradeAmount, value); } }
        public AlgoTradeStatus TradeStatus { get { return GetValue(() => TradeStatus); } set { SetValue(() => TradeStatus, value); } }
        /// <summary>
        /// Counts finished legs of the current phase, not shares. ETFTrade and ETFApplyRedeem reset
        /// it to 0, StockTrade does not, and UpdateResponse sets it to 1 on a fill.
        /// </summary>
        public double ActualFinishAmount { get { return GetValue(() => ActualFinishAmount); } set { SetValue(() => ActualFinishAmount, value); } }
        /// <summary>
        /// Legs the current phase waits for: 1 for a fund order or apply/redeem, or one per stock
        /// order accepted in StockTrade.
        /// </summary>
        public double TargetFinishAmount { get { return GetValue(() => TargetFinishAmount); } set { SetValue(() => TargetFinishAmount, value); } }
        /// <summary>
        /// Raised by fill deltas in Withdraw_OnError and overwritten by
        /// GetBusinessBalanceByStockCode in a Premium task; SellBalance is overwritten there in
        /// other tasks.
        /// </summary>
        public double BuyBalance { get { return GetValue(() => BuyBalance); } set { SetValue(() => BuyBalance, value); } }
        public double SellBalance { get { return GetValue(() => SellBalance); } set { SetValue(() => SellBalance, value); } }
        public double TriggSpreadPrice { get { return GetValue(() => TriggSpreadPrice); } set { SetValue(() => TriggSpreadPrice, value); } }
        public double FinishedSpreadPrice { get { return GetValue(() => FinishedSpreadPrice); } set { SetValue(() => FinishedSpreadPrice, value); } }
        /// <summary>
        /// Sum of previous close times target amount for basket stocks found closed in StockTrade;
        /// e.g. 300 shares with PreClose 10.5 add 3150.
        /// </summary>
        public Double SuspendValue { get { return GetValue(() => SuspendValue); } set { SetValue(() => SuspendValue, value); } }
        /// <summary>
        /// Set on a StockTrade buy to the sum of ReplaceBalance over basket rows, then replaced in
        /// UpdateResponse by a deal balance.
        /// </summary>
        public double CashReplaceValue { get { return GetValue(() => CashReplaceValue); } set { SetValue(() => CashReplaceValue, value); } }
        public double ForecastCash { get { return GetValue(() => ForecastCash); } set { SetValue(() => ForecastCash, value); } }
        public double Forecastprofit { get { return GetValue(() => Forecastprofit); } set { SetValue(() => Forecastprofit, value); } }
        public DateTime StartTime { get { return GetValue(() => StartTime); } set { SetValue(() => StartTime, value); } }
        public DateTime? EndTime { get { return GetValue(() => EndTime); } set { SetValue(() => EndTime, value); } }

        /// <summary>
        /// These two are plain properties with no change notification; they grow only in
        /// Withdraw_OnError and are subtracted in UpdateForecastprofit.
        /// </summary>
        public double StockFee { get; set; }
        public double ETFFee { get; set; }

        public ETFTradeStatus ETFTradeStatus { get { return GetValue(() => ETFTradeStatus); } set { SetValue(() => ETFTradeStatus, value); if (StatusChanged != null) StatusChanged(this, value); } }
        /// <summary>
        /// The phase the task should reach; Withdraw_OnFinish and UpdateResponse read it to decide
        /// whether to chain apply, redeem or the closing sell leg.
        /// </summary>
        public ETFTradeStatus TargetTradeStatus { get; set; }
        public ArbitrageTradeCategoriesEnum TradeTriggerType { get; set; }

        /// <summary>
        /// Orders this task created; both withdraw callbacks ignore any WithdrawInfo that is not in
        /// this set.
        /// </summary>
        private HashSet<WithdrawInfo> WithdrawInfos = new HashSet<WithdrawInfo>();
        /// <summary>
        /// Last query response per entrust key, replaced on each update in Withdraw_OnError.
        /// </summary>
        private ConcurrentDictionary<string, QueryResponse> Responses = new ConcurrentDictionary<string, QueryResponse>();

        public void Init()
        {
            // Each call adds the handler again, so calling Init twice would apply every quote
            // twice.
            QuaberixContext.QuoteAdapter.OnPublished += this.QuoteAdapter_OnPublished;
        }
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        /// <summary>Quotes of this trade's fund and basket refresh their rows.</summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Quotes arriving before TradeItem is set are dropped.
            if (TradeItem == null || snapshot == null) return;
            // Matched on both code and market; a quote for the fund goes to ETFDetails, any other
            // to the first basket row with the same code and market, and a quote matching neither
            // is ignored.
            if (snapshot.ProdCode == TradeItem.ETFDetails.StockCode && snapshot.MarketCode == TradeItem.ETFDetails.Market)
                TradeItem.ETFDetails.UpdateSnapshot(snapshot);
            else
                TradeItem.DetailsList.FirstOrDefault(m => m.StockCode == snapshot.ProdCode && m.Market == snapshot.MarketCode)?.UpdateSnapshot(snapshot);
        }
        /// <summary>
        /// Sends one batch of basket stock orders in the given direction and passes each accepted
        /// order to StockOrderResponse for tracking. Rows with zero TargetAmount are skipped. A
        /// closed stock is not traded: its value at previous close goes to SuspendValue, its
        /// TargetAmount becomes 0, and its request goes to the suspension region after a successful
        /// batch. isAuto is carried into AutoWithdraw and NeedWithdraw.
        /// </summary>
        public void StockTrade(EntrustBS entrustBS, bool isAuto = true)
        {
            if (entrustBS == EntrustBS.Buy)
            {
                ETFTradeStatus = ETFTradeStatus.BuyStock;
                // Taken before the loop below zeroes the TargetAmount of closed stocks.
                CashReplaceValue = TradeItem.DetailsList.Sum(p => p.ReplaceBalance);
            }
            else
            {
                ETFTradeStatus = ETFTradeStatus.SellStock;

            }
            var needTradeStockList = new List<StockEntrustRequest>();
            var needWithdrawStockList = new List<StockEntrustRequest>();
            foreach (var item in TradeItem.DetailsList)
            {
                if (item.TargetAmount == 0) continue;
                // The same snapshot supplies the entrust price and the open/closed check.
                var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.Market);
                StockEntrustRequest req = new StockEntrustRequest()
                {
                    BatchNo = int.Parse(TradeKey),
                    EntrustAmount = (int)item.TargetAmount,
                    EntrustBS = entrustBS,
                    EntrustPrice = ArbitrageHelper.GetEntrustPrice(snapshot, entrustBS, TradeItem.TradeSetting.StockHandicap, this.TradeItem.TradeSetting.StockOffset),
                    ExchangeType = item.Market,
                    StockCode = item.StockCode,
                    StockName = item.StockName,
                };

                // TargetFinishAmount is not reset here, so every stock that needs trading and is not
                // closed adds one leg to the count.
                if (item.IsNeedTrade && QuoteHelper.GetStockStatus(snapshot) != StockStatus.Close)
                {
                    TargetFinishAmount += 1;
                    needTradeStockList.Add(req);
                }
                // A closed stock never enters needTradeStockList, so the two branches do not
                // overlap; an open stock with IsNeedTrade false is neither traded nor sent to the
                // suspension list.
                var status = QuoteHelper.GetStockStatus(snapshot);
                if (status == StockStatus.Close)
                {
                    // PreClose is a decimal cast to double; TargetAmount is read before it is
                    // zeroed on the next line.
                    SuspendValue += (double)snapshot.PreClose * item.TargetAmount;
                    item.TargetAmount = 0;
                    needWithdrawStockList.Add(req);
                }
            }
            // On a batch-level error nothing is tracked, the legs already counted stay in
            // TargetFinishAmount, and the suspension list is not sent.
            var needTradeResponse = Container.DataApi.ComStockBatchEntrust(needTradeStockList, 1);
            if (!needTradeResponse.HasError)
            {
                foreach (var res in needTradeResponse.stockEntrustResponses)
                {
                    // Responses are matched back to requests by stock code alone; a rejected item
                    // takes its leg back off the count, e.g. three sent and one rejected leave a
                    // target of 2.
                    if (!res.HasError)
                        StockOrderResponse(needTradeStockList.FirstOrDefault(el => el.StockCode == res.StockCode), res, isAuto);
                    else
                        TargetFinishAmount -= 1;
                }
                if (needWithdrawStockList.Count > 0)
                    Container.SuspensionInfoRegion.ETFSuspensionsList(needWithdrawStockList);
            }
        }
        /// <summary>
        /// Places a single order for the fund at the fund handicap and offset, resetting the leg
        /// counters to 0 of 1; a rejected order leaves the status at BuyETF or SellETF with nothing
        /// tracked.
        /// </summary>
        public void ETFTrade(EntrustBS entrustBS, bool isAuto = true)
        {
            ActualFinishAmount = 0;
            if (entrustBS == EntrustBS.Buy)
            {
                ETFTradeStatus = ETFTradeStatus.BuyETF;
            }
            else
            {
                ETFTradeStatus = ETFTradeStatus.SellETF;
            }
            TargetFinishAmount = 1;
            var etf = TradeItem.ETFDetails;
            var snapshot = QuoteHelper.GetSnapshot(etf.StockCode, etf.Market);
            StockEntrustRequest req = new StockEntrustRequest()
            {
                BatchNo = int.Parse(TradeKey),
                EntrustAmount = (int)etf.TargetAmount,
                EntrustBS = entrustBS,
                EntrustPrice = ArbitrageHelper.GetEntrustPrice(snapshot, entrustBS, TradeItem.TradeSetting.ETFHandicap, TradeItem.TradeSetting.ETFOffset),
                ExchangeType = etf.Market,
                StockCode = etf.StockCode,
            };
            
            // Sent through the entrust data service with the ETF group account and fixed strategy
            // tags rather than the batch API; an accepted response is tracked like a stock leg.
            var TradeResponse = SELLAFENContext.EntrustData.StockEntrust(req, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.ETF)) {ModelId="CTP",StrategyID= "ETFStrategy",TriggerId="TriggerId",TriggerInfo="TriggerInfo" }, true);
            if (!TradeResponse.HasError)
            {
                StockOrderResponse(req, TradeResponse, isAuto);               
            }
        }
        /// <summary>
        /// Sends an apply (Buy) or redeem (Sell) order for ETFCode1 sized MintradeUnit times
        /// TradeAmount; e.g. a unit of 900000 with TradeAmount 2 gives 1800000. It gets no
        /// WithdrawInfo; its entrust number is registered with this object under
        /// EntrustKeyType.ETFWithdraw instead. Results are logged through Dispatcher.Invoke, which
        /// waits until the UI thread has added the log line.
        /// </summary>
        public void ETFApplyRedeem(EntrustBS entrustBS)
        {
            ActualFinishAmount = 0;
            if (entrustBS == EntrustBS.Buy)
            {
                ETFTradeStatus = ETFTradeStatus.Apply;
            }
            else
            {
                ETFTradeStatus = ETFTradeStatus.Redeem;
            }
            TargetFinishAmount = 1;
            var etf = TradeItem.ETFDetails.eTFDetail;
            if (entrustBS == EntrustBS.Buy)
            {
                var req = new StockEntrustRequest()
                {
                    EntrustAmount = etf.MintradeUnit * TradeAmount,
                    EntrustBS = EntrustBS.Buy,
                    EntrustPrice = 1,
                    EntrustProp = "5",
                    ExchangeType = TradeItem.ETFDetails.Market,
                    StockCode = etf.ETFCode1
                };
                // The batch result is checked at two levels: a successful batch can still carry a
                // rejected first item, and either case marks the apply as failed.
                var res = Container.DataApi.ComStockBatchEntrust(new List<StockEntrustRequest>() { req }, 8000001);
                bool hasError = false;
                string errorInfo = "";
                if (!res.HasError && res.stockEntrustResponses[0].HasError)
                {
                    errorInfo = res.stockEntrustResponses[0].ErrorInfo;
                    hasError = true;
                }
                else if (res.HasError)
                {
                    errorInfo = res.ErrorInfo;
                    hasError = true;
                }
                if (hasError)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Container.LogRegion.AddLog(String.Format("ETF套利申购组合合约,{0},申购失败,失败原因，{1}", etf.ETFCode1, errorInfo), HSLogLevel.Warn);
                    });
                }
                else
                {
                    // This object is passed as the listener, and it implements IUpdateResponse,
                    // whose UpdateResponse handles the fill of this order.
                    this.Container.General.QuerResponses.AddKey(
                      res.stockEntrustResponses[0].EntrustNo.ToString(), this, EntrustKeyType.ETFWithdraw);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Container.LogRegion.AddLog(String.Format("ETF套利申购组合合约,{0},申购委托成功！", etf.ETFCode1, etf.ETFCode1), HSLogLevel.Success);
                    });
                }
            }
            else
            {
                // Redeem goes through its own call and reports failure through IsError rather than
                // HasError.
                var order = Container.DataApi.ETFRedeem(new ETFRedeemRequest()
                {
                    StockCode = etf.ETFCode1,
                    Market = TradeItem.ETFDetails.Market,
                    EntrustAmount = etf.MintradeUnit * TradeAmount,
                    EntrustPrice = 1,
                    BatchNo = 8000001
                });
                if (order.IsError)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Container.LogRegion.AddLog(String.Format("ETF套利赎回组合合约,{0},申购失败,失败原因，{1}", order.RedeemCode, order.ErrorInfo), HSLogLevel.Warn);
                    });
                }
                else
                {
                    this.Container.General.QuerResponses.AddKey(
                        order.EntrustNo.ToString(), this, EntrustKeyType.ETFWithdraw);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Container.LogRegion.AddLog(String.Format("ETF套利赎回组合合约,{0},赎回委托成功,合约号{1}", etf.ETFCode1, order.RedeemCode), HSLogLevel.Success);

                    });
                }
            }
        }
        /// <summary>
        /// Wraps an accepted order in a WithdrawInfo: handicap and offset come from the ETF
        /// settings when the code is the fund's and from the stock settings otherwise, and
        /// WithdrawTime is read as milliseconds. Both callbacks lead back into this object.
        /// </summary>
        void StockOrderResponse(StockEntrustRequest req, StockEntrustResponse res, bool isAuto)
        {
            var manager = SELLAFENContext.WithdrawManager;
            var response = ArbitrageHelper.ConvertStockResponse(res);
            WithdrawInfo withdrawInfo = new WithdrawInfo(req.EntrustAmount)
            {
                AutoWithdraw = isAuto,
                EntrustBS = req.EntrustBS,
                Handicap = req.StockCode == TradeItem.ETFDetails.StockCode ? TradeItem.TradeSetting.ETFHandicap : TradeItem.TradeSetting.StockHandicap,
                WithdrawTimespan = new TimeSpan(0, 0, 0, 0, TradeItem.TradeSetting.WithdrawTime),
                ErrorAction = this.Withdraw_OnError,
                Code = req.StockCode,
                Market = req.ExchangeType,
                UnderlyingType = UnderlyingTypeEnum.Index,
                EndTime = DateTime.MaxValue,
                LastResponse = response,
                Offset = req.StockCode == TradeItem.ETFDetails.StockCode ? TradeItem.TradeSetting.ETFOffset : TradeItem.TradeSetting.StockOffset,
                FinishEvent = this.Withdraw_OnFinish,
                Key = req.BatchNo.ToString(),
                NeedWithdraw = isAuto,
            };
            // The entrust key is seeded as not done; the info joins WithdrawInfos before the
            // manager receives it, so an early callback passes the membership check.
            withdrawInfo.EntrustNos.TryAdd(response.GetEntrustKey(),false);
            WithdrawInfos.Add(withdrawInfo);
            manager.AddWithdraw(withdrawInfo);
         
            // The manager, not this object, is registered as listener for this order's query
            // responses.
            this.Container.General.QuerResponses.AddKey(response.GetEntrustKey(), manager,EntrustKeyType.StockEntrust);
        }
        /// <summary>
        /// Folds each order update into its row: refreshes the row's response totals, recomputes
        /// its remaining TargetAmount, adds the change in traded balance to BuyBalance or
        /// SellBalance, and adds a fee once the order stops trading. Runs under lock(this) so
        /// updates for different orders do not interleave. Updates with HasError are ignored.
        /// </summary>
        private void Withdraw_OnError(WithdrawInfo info, QueryResponse response)
        {
            //撤单报错
            lock (this)
            {
                if (!WithdrawInfos.Contains(info)) return;
                if (response.HasError)
                {
                    return;
                }
                ETFTradeDetailsItem item = null;
                if (info.Code == TradeItem.ETFDetails.StockCode)
                    item = TradeItem.ETFDetails;
                else
                    item = TradeItem.DetailsList.FirstOrDefault(e => e.StockCode == info.Code);
                // Only the increase since the previous update is added below, so a repeated update
                // does not count a fill twice; e.g. old 1000 and new 1500 add 500.
                var old = item.Responses.BusinessBalance;
                item.Responses.UpdateResponse(response);

                // Uses the setting's TradeAmount, not this object's; e.g. component 100 times 3,
                // minus 50 still entrusted and 200 traded, leaves 50.
                item.TargetAmount = item.ComponentAmount * TradeItem.TradeSetting.TradeAmount - item.Responses.ActualEntrustAmount - item.Responses.BusinessAmount;

                string key = response.GetEntrustKey();
                if (Responses.ContainsKey(key))
                {
                    Responses[key] = response;
                }
                else
                    Responses.TryAdd(key, response);
                if (response.EntrustBS == EntrustBS.Buy)
                {
                    BuyBalance += item.Responses.BusinessBalance - old;

                }
                else
                {

                    SellBalance += item.Responses.BusinessBalance - old;

                }
                // The fee is computed from this response's traded amount times price, with the
                // fund rate for the fund row and the stock rate otherwise.
                if (!ArbitrageHelper.IsStockOnTrading(response.EntrustStatus))
                {

                    var setting = this.Container.General.ETFGlobalSetting.RateSetting;
                    if (item.StockCode == TradeItem.ETFDetails.StockCode)
                    {
                        ETFFee += setting.GetFundFee(response.BusinessAmount * response.BusinessPrice, response.EntrustBS, item.Market);
                    }
                    else
                    {
                        StockFee += setting.GetStockFee(response.BusinessAmount * response.BusinessPrice, response.EntrustBS, item.Market);
                    }
                }
            }
        }
        /// <summary>
        /// Counts a finished leg only if it belongs to the current phase: the fund during BuyETF or
        /// SellETF, a basket stock during BuyStock or SellStock. When the count reaches the target,
        /// a Premium task records a stock finish as BuyStockFinished and may start apply, and a
        /// fund finish as SellETFFinished with EndTime; other tasks record a fund finish as
        /// BuyETFFinished and may start redeem, and a stock finish as SellStockFinished with
        /// EndTime.
        /// </summary>
        private void Withdraw_OnFinish(WithdrawInfo info)
        {
            if (!WithdrawInfos.Contains(info)) return;
            if (info.Code == TradeItem.ETFDetails.StockCode)
            {
                if (this.ETFTradeStatus == ETFTradeStatus.BuyETF || this.ETFTradeStatus == ETFTradeStatus.SellETF) ActualFinishAmount += 1;
            }
            else
            {
                if (this.ETFTradeStatus == ETFTradeStatus.BuyStock || this.ETFTradeStatus == ETFTradeStatus.SellStock) ActualFinishAmount += 1;
            }

            // Exact equality is reached because both sides only ever hold whole counts.
            if (ActualFinishAmount == TargetFinishAmount)
            {
                if (this.Direction == ETFTtradeDirection.Premium)
                {
                    if (info.Code == TradeItem.ETFDetails.StockCode)
                    {
                        ETFTradeStatus = ETFTradeStatus.SellETFFinished;
                        EndTime = DateTime.Now;
                    }
                    else
                    {
                        ETFTradeStatus = ETFTradeStatus.BuyStockFinished;
                        // Apply starts only when the target is Apply or the later SellETF; the
                        // status set here is set again by ETFApplyRedeem itself.
                        if (TargetTradeStatus == ETFTradeStatus.Apply || TargetTradeStatus == ETFTradeStatus.SellETF)
                        {
                            ETFTradeStatus = ETFTradeStatus.Apply;
                            ETFApplyRedeem(EntrustBS.Buy);
                        }
                    }
                }
                else
                {
                    if (info.Code == TradeItem.ETFDetails.StockCode)
                    {
                        ETFTradeStatus = ETFTradeStatus.BuyETFFinished;
                        // Redeem starts only when the target is Redeem or the later SellStock.
                        if (TargetTradeStatus == ETFTradeStatus.Redeem || TargetTradeStatus == ETFTradeStatus.SellStock)
                        {
                            ETFTradeStatus = ETFTradeStatus.Redeem;
                            ETFApplyRedeem(EntrustBS.Sell);
                        }
                    }
                    else
                    {
                        ETFTradeStatus = ETFTradeStatus.SellStockFinished;
                        EndTime = DateTime.Now;
                    }
                }
            }
        }
        /// <summary>
        /// Receives updates for orders registered in ETFApplyRedeem; the cast throws for any other
        /// response type. Only Filled acts: Buy maps to ApplyFinished and Sell to BuyETFFinished,
        /// the closing sell leg starts on a worker task when TargetTradeStatus asks for it, and a
        /// second task loads the deals to refresh balances, cash substitution and the profit
        /// estimate.
        /// </summary>
        public void UpdateResponse(QueryResponse response)
        {
            var stockresponse = (StockEntrustQueryResponse)response;
            if (response.EntrustStatus == EntrustStatus.Filled)
            {
                this.ETFTradeStatus = ((response.EntrustBS == EntrustBS.Buy) ? ETFTradeStatus.ApplyFinished : ETFTradeStatus.BuyETFFinished);
                ActualFinishAmount = 1;
                if (TargetTradeStatus == ETFTradeStatus.SellStock
                    || TargetTradeStatus == ETFTradeStatus.SellETF)
                {
                    // TargetTradeStatus is read again inside the task, so the choice between
                    // StockTrade and ETFTrade follows its value when the task runs.
                    Task.Factory.StartNew(() =>
                    {
                        if (TargetTradeStatus == ETFTradeStatus.SellStock)
                            this.StockTrade(EntrustBS.Sell);
                        else
                            this.ETFTrade(EntrustBS.Sell);
                    });
                }
                Container.LogRegion.AddLog(String.Format("ETF任务{0}组合合约成交回报完成!", TradeKey), HSLogLevel.Success);
                Task.Factory.StartNew(() =>
                {
                    // Deals are looked up by this fill's entrust number; the list feeds both
                    // recalculations below.
                    var res = Container.DataApi.QueryStockDeal(stockresponse.EntrustNo);
                    GetBusinessBalanceByStockCode(res);
                    GetCashReplaceValueByStockCode(res);
                    UpdateForecastprofit(0);
                });
            }
        }
        /// <summary>
        /// Rebuilds the basket balance on the buy side for Premium and the sell side otherwise: for
        /// each row, the balance already recorded plus any extra quantity in the deals valued at
        /// the current handicap price. E.g. 200 shares recorded at 2000, deals showing 300, so 100
        /// more at 10.2 add 1020, giving 3020.
        /// </summary>
        void GetBusinessBalanceByStockCode(List<StockEntrustQueryResponse> res)
        {
            if (Direction == ETFTtradeDirection.Premium)
            {
                double value = 0;
                var copy = new List<StockEntrustQueryResponse>(res);
                foreach (var item in TradeItem.DetailsList)
                {
                    var r = copy.FirstOrDefault(e => e.StockCode == item.StockCode);
                    value += item.Responses.BusinessBalance;
                    if (r != null)
                    {
                        // The extra quantity can be zero or negative, and the product follows its
                        // sign.
                        var newamount = r.BusinessAmount - item.Responses.BusinessAmount;
                        var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.Market);
                        value += newamount * ArbitrageHelper.GetHandicapPrice(EntrustBS.Buy, newamount, snapshot, null);
                    }

                }
                BuyBalance = value;
            }
            else
            {
                double value = 0;
                var copy = new List<StockEntrustQueryResponse>(res);
                foreach (var item in TradeItem.DetailsList)
                {
                    var r = copy.FirstOrDefault(e => e.StockCode == item.StockCode);

                    value += item.Responses.BusinessBalance;
                    if (r != null)
                    {
                        var newamount = r.BusinessAmount - item.Responses.BusinessAmount;
                        var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.Market);
                        value += newamount * ArbitrageHelper.GetHandicapPrice(EntrustBS.Sell, newamount, snapshot, null);
                    }

                }
                SellBalance = value;
            }
        }
        void GetCashReplaceValueByStockCode(List<StockEntrustQueryResponse> res)
        {
            // Uses the first deal for the fund's ETFCode2; with none, CashReplaceValue is reset to
            // 0.
            var finalEntrust = res.FirstOrDefault(e => e.StockCode == TradeItem.ETFDetails.eTFDetail.ETFCode2);
            double value = 0;
            if (finalEntrust != null)
            {
                value = finalEntrust.BusinessBalance;
            }
            CashReplaceValue = value;
        }
        /// <summary>
        /// Recomputes the expected profit and schedules itself again through the event queue with a
        /// delay of 3000, so it repeats until the status is SellETFFinished or SellStockFinished,
        /// where it returns before rescheduling. Each outside call starts its own chain.
        /// </summary>
        void UpdateForecastprofit(double ApplyOrRedeemFee)
        {
            if (this.ETFTradeStatus == ETFTradeStatus.SellETFFinished
                || this.ETFTradeStatus == ETFTradeStatus.SellStockFinished)
                return;
            if (Direction == ETFTtradeDirection.Premium)
            {
                var snapshot = QuoteHelper.GetSnapshot(TradeItem.ETFDetails.StockCode, TradeItem.ETFDetails.Market);
                // E.g. 10000 × 1.25 = 12500, less ETFFee 5, BuyBalance 12000, StockFee 10,
                // CashReplaceValue 300 and ForecastCash 0, gives 185.
                Forecastprofit = (TradeItem.ETFDetails.TargetAmount * (double)snapshot.LastPrice) - ETFFee - BuyBalance - StockFee - CashReplaceValue - ApplyOrRedeemFee - ForecastCash;
            }
            else
            {
                // Basket rows are valued at last price times their remaining TargetAmount in the
                // loop below; StockFee is taken off at the end.
                double forecast = -BuyBalance - ETFFee - ApplyOrRedeemFee + CashReplaceValue + ForecastCash + SellBalance;
                foreach (var item in TradeItem.DetailsList)
                {
                    var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.Market);
                    forecast += (double)snapshot.LastPrice * (item.TargetAmount);
                }
                Forecastprofit = forecast - StockFee;
            }
            Container.General.EventQueue.AddDelayEvent(0, null, 3000, (Action<OEventItem>)(e => UpdateForecastprofit(ApplyOrRedeemFee)));
        }
        /// <summary>
        /// Applies a manual action to unfinished tracked orders, except that for each basket row
        /// with IsNeedTrade false the first unfinished order with its code is left out. type picks
        /// ManualWithdraw, ManualRedeem or ManualWithdrawRedeem by exact string; any other value
        /// does nothing.
        /// </summary>
        public void Withdraw(string type)
        {
            var entrustList = WithdrawInfos.Where(e => !e.IsFinish).ToList();
            foreach (var item in TradeItem.DetailsList)
            {
                if (item.IsNeedTrade) continue;
                var entrust = entrustList.FirstOrDefault(e => e.Code == item.StockCode);
                // Only one order per such row is removed, so a second unfinished order for the
                // same code still receives the action.
                if (entrust != null) entrustList.Remove(entrust);
            }
            var manager = SELLAFENContext.WithdrawManager;
            switch (type)
            {
                case "WithdrawManual":
                    entrustList.ForEach(e => manager.ManualWithdraw(e));
                    break;
                case "RedeemManual":
                    entrustList.ForEach(e => manager.ManualRedeem(e));
                    break;
                case "WithdrawRedeemManual":
                    entrustList.ForEach(e => manager.ManualWithdrawRedeem(e));
                    break;
            }
        }
    }
}
