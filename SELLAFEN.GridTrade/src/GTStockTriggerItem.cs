/*
 * Places and tracks stock orders for one grid trigger level of a monitored underlying. The trigger
 * entry points (UpTrigger, DownTrigger, RushEntrust, ReverseEntrust, BreakTrigger, EndProfitOrder)
 * size each order with GetCanOrderAmount and send it through SendEntructRequest, which records it
 * in the buy/sell managers and EntrustManager and subscribes this trigger to its reports. Reports
 * come in through UpdateResponse, are queued on the container's event queue and handled by
 * DealResponse. DealResponse keeps the latest copy of each order, hands queued close prices on,
 * and answers each new fill of the trigger's own side with a counter order at the end-profit
 * price. Orders flagged as stock-level get a timed withdraw and then one reorder through
 * dealStockLevel. Update derives rotation quantity and profit from the stored reports, and the
 * background tasks share that list with DealResponse under lock(this).
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using TriggerValueStatus = SELLAFEN.ValueStatusMode;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Stock-account trigger. Every member dereferences container, so SetContainer must run before
    /// any other call.
    /// </summary>
    public class GTStockTriggerItem:GTTriggerItem
    {
        /// <summary>
        /// The attribute lets Json.NET write this private field with the trigger. The two
        /// collections below carry no such attribute.
        /// </summary>
        [JsonProperty]
        List<StockEntrustQueryResponse> lstResponse = new List<StockEntrustQueryResponse>();
        /// <summary>
        /// Maps an entrust number, as a string, to the close price wanted for that order. An entry
        /// is added right after a successful send. DealResponse moves it into ClosePrice under the
        /// order's entrust key on the order's first report, and then removes it.
        /// </summary>
        Dictionary<string, double> dicClosePrice = new Dictionary<string, double>();
        /// <summary>
        /// Entrust numbers sent with isStopLevel set. On the order's next report DealResponse tries
        /// to add a withdraw-needed entry to EntrustManager and drops the number from this set.
        /// </summary>
        HashSet<string> setStockLevel = new HashSet<string>();
        /// <summary>
        /// 每日结束清空委托回报
        /// </summary>
        public override void TodayFinished()
        {
            base.TodayFinished();
            // Only the report list starts over. Pending close prices and stock-level numbers stay
            // as they are.
            lstResponse = new List<StockEntrustQueryResponse>();

        }
        public override void SetContainer(GTMonitorItem monitorItem)
        {
            // Stores the monitor item that supplies quotes, settings, account, event queue and
            // logging to every other method.
            container = monitorItem;
        }

        /// <summary>
        /// Logs a warning with the underlying and the failing entrust key. No order state is
        /// changed here.
        /// </summary>
        public override void UpdateErrorResponse(ErrorResponse error)
        {
            Task.Factory.StartNew(() => { throw new Exception(); }).ContinueWith(t => SELLAFENUserContext.Logger.LogWarn(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
            
            ((QCControl)container.Container).LogRegion.AddLog(string.Format("报单返回错误标的为:{0}，订单编号{1}", this.container.UnderlyingCode, error.EntrustKey), HSLogLevel.Warn);
        }
        /// <summary>
        /// 手动刷新
        /// </summary>
        public override void ManualRefresh()
        {
            // Without a stock account the refresh does nothing.
            Account account = ((QCControl)container.Container).GetAccount(OptionGroupAccountType.Stock);
            if (account == null) return;
            foreach (var item in this.lstResponse)
            {
                // Only orders still working are re-queried. Finished orders keep their last stored
                // report.
                if (ArbitrageHelper.IsStockOnTrading(item.EntrustStatus))
                {
                    try
                    {
                        // A failing query for one order is logged with that order's report, and
                        // the loop goes on with the next order.
                        SELLAFENContext.EntrustData.GetResponse(item.GetEntrustKey(), account,true);
                    }
                    catch {
                        SELLAFENUserContext.Logger.LogWarn("手动刷新交易返回错误"+JsonConvert.SerializeObject(item));
                    }
                }
            }
        }
        /// <summary>
        /// Handles one order report under the lock. It replaces the stored copy, moves a queued
        /// close price on, adds a chart point on the first fill, and registers stock-level orders.
        /// It then works out the fill increment since the previous report, updates the buy or sell
        /// manager, pauses the monitor on an unexpected cancel or a void order, and runs the
        /// stock-level logic. For a new fill of the trigger's own side it also sends the counter
        /// order.
        /// </summary>
        void DealResponse(Response r)
        {
            try
            {
                // Every report change to lstResponse, dicClosePrice and setStockLevel happens
                // under this lock. The background tasks in ReverseEntrust and BreakTrigger read
                // lstResponse under it too.
                lock (this)
                {
                    container.UpdateHold();
                    SELLAFENUserContext.Logger.LogDebug(string.Format("触发器:{0} Response:{1}", JsonConvert.SerializeObject(r), r.GetHashCode()));
                    // A clone is stored, so later changes to the incoming object do not alter the
                    // stored history or the comparisons below.
                    var info = ((StockEntrustQueryResponse)r).Clone();
                    // The previous copy of the same order. It is null on the order's first report,
                    // so the increments below then count the whole fill.
                    var olds = lstResponse.FirstOrDefault(e => e.EntrustNo == info.EntrustNo);
                    // The container sees the old and new copies before the list is changed.
                    container.GTUpdateResponse(olds, info);
                    if (olds != null)
                    {
                        lstResponse.Remove(olds);

                    }

                    lstResponse.Add(info);
                    var key = info.EntrustNo.ToString();
                    // The close price goes over only once. After removal, later reports of the
                    // same order skip this step.
                    if (dicClosePrice.ContainsKey(key))
                    {
                        this.ClosePrice.Add(info.GetEntrustKey(), dicClosePrice[key]);
                        dicClosePrice.Remove(key);
                    }
                    // The point uses this report's BusinessPrice and is added once per order. The
                    // IsAddedPonit flag blocks it on later fills.
                    if (info.BusinessAmount > 0)
                    {
                        var item = EntrustManager[info.EntrustNo.ToString()];
                        if (item.IsNeedAddPoint && !item.IsAddedPonit)
                        {
                            container.AddPoint(info.EntrustBS, null, DateTime.Now, info.BusinessPrice);
                            item.IsAddedPonit = true;
                        }
                    }

                    if (setStockLevel.Contains(info.EntrustNo))
                    {
                        // TryAdd leaves an existing entry untouched. SendEntructRequest has
                        // usually cached the order already with NeedWithdrawed taken from
                        // isStopLevel.
                        EntrustManager.TryAdd(key, new GTEntrustInfo { EntrsutKey = key, isWithdrawed = false, NeedWithdrawed = true });
                        setStockLevel.Remove(info.EntrustNo);
                    }
                    // Fill increment since the previous report. Example: old 200 filled, new 500
                    // filled gives 300.
                    int businessamount = info.BusinessAmount - (olds == null ? 0 : olds.BusinessAmount);
                    // Cost of the increment, taken as the new total value minus the old one.
                    // Example: 500×10.2 − 200×10.0 = 3100.
                    double costmount = info.BusinessPrice * info.BusinessAmount - (olds == null ? 0D : olds.BusinessAmount * olds.BusinessPrice);

                    RotationDeal(info, businessamount,olds);
                    int ntmp = info.EntrustAmount - info.BusinessAmount;

                    // Any side other than Sell goes to the buy manager.
                    if (info.EntrustBS == EntrustBS.Buy)
                    {
                        BuyManger.UpdateResponse(info);
                    }
                    else
                    {
                        SellManger.UpdateResponse(info);
                    }


                    container.GTUpdateResponse(r, r);
                    // Average price of just this increment. With the figures above, 3100 / 300 ≈
                    // 10.333. When the increment is 0 this is a double division by zero, so no
                    // exception is thrown. The value is only used inside the businessamount > 0
                    // branch.
                    var sprice = costmount / businessamount;
                 
                    // Counter-order quantity: the increment passed through Utility.Round in units
                    // of 100.
                    int n = Utility.Round(businessamount, RoundType.Single, 100);
                    var entrustInfo = new GTEntrustInfo();
                    var isCached = EntrustManager.TryGetValue(key, out entrustInfo);
                    // A cancel or part-withdrawal of a cached order that neither Withdraw nor the
                    // timed withdraw has marked as isWithdrawed is treated as a cancel this
                    // trigger did not make, and the monitor is paused.
                    if (isCached && !entrustInfo.isWithdrawed && (info.EntrustStatus == EntrustStatus.Cancelled || info.EntrustStatus == EntrustStatus.PartWithdrawal))
                    {
                        this.container.Stop();
                        ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的:{0}，检测到未成功撤单,系统将自动暂停!", this.container.UnderlyingCode), HSLogLevel.Error);
                    }
                    else if (info.EntrustStatus == EntrustStatus.Deleted)
                    {
                        this.container.Stop();
                        ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的:{0}，检测到废单,系统将自动暂停!", this.container.UnderlyingCode), HSLogLevel.Error);
                    }

                    // This must run after the stop checks above because it uses the same cached
                    // entry isCached/entrustInfo. entrustInfo is null when the key is not
                    // cached.
                    dealStockLevel(isCached, entrustInfo, info);
                    
                    if (businessamount > 0)
                    {
                        // Only fills on the trigger's own side open a counter position. High
                        // triggers sell, Low triggers buy. Example: a High trigger whose sell
                        // fills 300 more sends a buy of 300 at the end-profit price.
                        if ((TriggerType == TriggersType.High && info.EntrustBS == EntrustBS.Sell) || (TriggerType == TriggersType.Low && info.EntrustBS == EntrustBS.Buy))
                        {
                            var w = info.EntrustBS == EntrustBS.Buy ? EntrustBS.Sell : EntrustBS.Buy;
                            // EndProfitValue is stored on the trigger even when no order is sent
                            // because the monitor is not running or n is 0.
                            EndProfitValue = container.GetEndProfitValue(TriggerValue, info.EntrustBS, this);
                            if (container.RunStatus == RunOpertor.Run && n > 0)
                            {
                                // 立即下单
                                var response = this.SendEntructRequest(EndProfitValue, n, w, GridTradeOrderType.EndProfit, false, false, true);
                                if (response != null && !response.HasError)
                                {
                                    // The counter order is flagged so that its own first fill adds
                                    // a chart point.
                                    this.GridEndStopLossOrderProcess(true, response,true);
                                    // The new order's close price is the average price of the fill
                                    // that caused it.
                                    this.dicClosePrice.Add(response.EntrustNo.ToString(), sprice);
                                }
                            }


                            // BusinessAmount grows by the raw increment, not by n, and grows
                            // whether or not the counter order was sent.
                            BusinessAmount += businessamount;
                        }
                    }

                    // The container is told about the final report only after every state change
                    // above is done.
                    container.GTUpdateResponse(info, info);
                }
            }
            catch (Exception ex)
            {
                // An exception ends handling of this report partway. Changes already made to the
                // lists and managers stay.
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }

        }
        public override void UpdateResponse(QueryResponse response)
        {
            // The report is handled later on the container's event queue and not on the caller's
            // thread. The lambda ignores its own argument and uses the captured response.
            container.oEventQueue.AddEvent(0, null, response1 => DealResponse(response));
        }

        /// <summary>
        /// Gives the current limit price for a side. It reads the underlying's snapshot and applies
        /// that side's handicap level and offset from the trade settings.
        /// </summary>
        private double GetEntrustPrice(EntrustBS k)
        {
            if (k == EntrustBS.Buy)
            {
                return ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(container.UnderlyingCode, container.Market), EntrustBS.Buy, this.container.TradePrepareSetting.BuyHandicap, this.container.TradePrepareSetting.BuyHandicapOffset);
            }
            else
            {
                return ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(container.UnderlyingCode, container.Market), EntrustBS.Sell, this.container.TradePrepareSetting.SellHandicap, this.container.TradePrepareSetting.SellHandicapOffset);
            }
        }

        /// <summary>
        /// 档位策略处理
        /// </summary>
        /// <param name="iscached">是否缓存过</param>
        /// <param name="entrustinfo">缓存的原数据</param>
        /// <param name="info">更新的数据</param>
        private void dealStockLevel(bool iscached,GTEntrustInfo entrustinfo,StockEntrustQueryResponse info)
        {
            //如果没有收到撤单回报
            if (iscached && entrustinfo.NeedWithdrawed)
            {
                //如果冻结，并且没有成交
                if (!ArbitrageHelper.IsStockOnTrading(info))
                {
                    //如果已经触发扩档算法,且报单为部分撤单或是全撤
                    if (entrustinfo.isWithdrawed && !entrustinfo.isRedeem && (info.EntrustStatus== EntrustStatus.PartWithdrawal || (info.EntrustStatus == EntrustStatus.Cancelled&& this.container.TradePrepareSetting.WithdrawAction== WithdrawMode.LevelOut)))
                    {
                        // Reorders only the unfilled remainder, at the current handicap price. It
                        // passes isStopLevel = true, so the new order is itself withdrawn and
                        // reordered in turn.
                        var response = this.SendEntructRequest(GetEntrustPrice(info.EntrustBS), info.EntrustAmount - info.BusinessAmount, info.EntrustBS, GridTradeOrderType.Reorder, true, false, true);
                        // isRedeem is set before the result is checked. Each cached entry
                        // therefore reorders at most once, even when the send fails.
                        entrustinfo.isRedeem = true;
                        if (!response.HasError)
                        {
                            // Reorders take the trigger value as their close price.
                            this.dicClosePrice.Add(response.EntrustNo.ToString(), this.TriggerValue);
                        }
                        // Clears the point flags of the new order. It returns at once when the
                        // send failed.
                        this.GridEndStopLossOrderProcess(false, response,false);
                    }
                }
                else
                {
                    //未触发扩档算法
                    if (!entrustinfo.isWithdrawed)
                    {
                        // With WithdrawAction set to Stop no timer is set. The order stays open
                        // and a later cancel pauses the monitor through DealResponse.
                        if (this.container.TradePrepareSetting.WithdrawAction != WithdrawMode.Stop)
                        {
                            // 定时撤单
                            SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, this.container.TradePrepareSetting.WithdrawTime), o =>
                             {
                                 // Runs after WithdrawTime trading seconds. It reads the report
                                 // captured when the timer was set and the cached flag, which
                                 // Withdraw or an earlier timer may have set meanwhile. Every
                                 // working report of an unwithdrawn order schedules a timer, and
                                 // the flag lets only one of them send the cancel.
                                 if (!entrustinfo.isWithdrawed && ArbitrageHelper.IsStockOnTrading(info))
                                 {
                                     SELLAFENContext.EntrustData.StockWithdrawAsyc(new StockWithdrawEntrustRequest { EntrustNo = info.EntrustNo, Code = info.StockCode }, new TriggerInfos(((QCControl)container.Container).GetAccount(OptionGroupAccountType.Stock)));
                                     // Marking the cancel as this trigger's own keeps the coming
                                     // cancel report from pausing the monitor in DealResponse. It
                                     // also enables the reorder branch above.
                                     entrustinfo.isWithdrawed = true;
                                 }
                             }, null);
                        }
                    }
                }
            }
        }

        public override void UpTrigger()
        {
            // Orders go out only while the trigger value is in the Triggering state.
            if (ValueStatus != TriggerValueStatus.Triggering)
                return;

            // Remaining sell quantity: plan minus filled minus pending sells plus rotation.
            // Example: 1000 − 300 − 200 + 100 = 600.
            int c = PlanAmount - BusinessAmount - SellManger.EntrustAmount + RotationNumber;

            // Sells are also capped by the available position before the plan limits apply.
            c = (int)Math.Min(this.container.AvailablePosition, c);
            var n = GetCanOrderAmount(c, EntrustBS.Sell);
            // NeedEntrustAmount is set to 0 when nothing can be ordered, and to the sized quantity
            // otherwise.
            if (n == null || n <= 0) { NeedEntrustAmount = 0; return; }
            c = n.Value;
            NeedEntrustAmount = c;

            GridTradeOrderType gridTradeOrderType = container.TradePrepareSetting.OrderMode == OrderMode.Order ? GridTradeOrderType.StopLossOrder : GridTradeOrderType.StopLossMarket;

            if (container.TradePrepareSetting.OrderMode == OrderMode.Order)
            {
                var snapshot = QuoteHelper.GetSnapshot(container.UnderlyingCode, container.Market);

                // In limit-order mode the sell at the trigger price is sent only when that price
                // is not above the day's upper limit.
                if (TriggerValue <= (double)snapshot.UpPrice)
                {
                    //立即下单
                    var response = this.SendEntructRequest(TriggerValue, c, EntrustBS.Sell, gridTradeOrderType, false, true, true);
                    if (response != null && !response.HasError)
                    {
                        this.GridEndStopLossOrderProcess(true, response, false);
                    }
                    else
                    {
                        // SendEntructRequest has already logged and paused the monitor. The
                        // exception passes the failed response on to the caller.
                        throw new OrderErrorException { response = response };
                    }
                }
            }
            else
            {
                // In market mode the sell goes out once the last price has reached the trigger,
                // and only for High triggers.
                if (container.LastPrice >= TriggerValue)
                {
                    if (TriggerType == TriggersType.High)
                    {
                        //立即下单
                        var response = this.SendEntructRequest(TriggerValue, c, EntrustBS.Sell, gridTradeOrderType, false, true, true);
                        if (response != null && !response.HasError)
                        {
                            this.GridEndStopLossOrderProcess(true, response, false);
                        }
                        else
                        {
                            throw new OrderErrorException { response = response };
                        }


                    }
                }
            }
        }

        public override void DownTrigger()
        {
            if (ValueStatus != TriggerValueStatus.Triggering)
                return;

            // Mirror of UpTrigger for buys. Here there is no available-position cap,
            // NeedEntrustAmount is written only on the zero path, and a failed send is not
            // rethrown.
            int c = PlanAmount - BusinessAmount - BuyManger.EntrustAmount + RotationNumber;

            var n = GetCanOrderAmount(c, EntrustBS.Buy);
            if (n == null || n <= 0) { NeedEntrustAmount = 0; return; }
            c = n.Value;

            GridTradeOrderType gridTradeOrderType = container.TradePrepareSetting.OrderMode == OrderMode.Order ? GridTradeOrderType.StopLossOrder : GridTradeOrderType.StopLossMarket;

            if (container.TradePrepareSetting.OrderMode == OrderMode.Order)
            {
                var snapshot = QuoteHelper.GetSnapshot(container.UnderlyingCode, container.Market);

                // In limit-order mode the buy is sent only when the trigger price is not below the
                // day's lower limit.
                if (TriggerValue >=(double)snapshot.DownPrice )
                {
                    //立即下单
                    var response = this.SendEntructRequest(TriggerValue, c, EntrustBS.Buy, gridTradeOrderType, false, true, true);
                    if (response != null && !response.HasError)
                    {
                        this.GridEndStopLossOrderProcess(true, response, false);
                    }

                }
            }
            else
            {
                // In market mode the buy goes out once the last price has fallen to the trigger,
                // and only for Low triggers.
                if (container.LastPrice <= TriggerValue)
                {
                    if (TriggerType == TriggersType.Low)
                    {
                        //立即下单
                        var response = this.SendEntructRequest(TriggerValue, c, EntrustBS.Buy, gridTradeOrderType, false, true, true);
                        if (response != null && !response.HasError)
                        {
                            this.GridEndStopLossOrderProcess(true, response, false);
                        }


                    }
                }
            }
        }


        /// <summary>
        /// Trims a requested quantity to what the whole-run plan still allows, then passes it
        /// through Utility.Round in units of 100. Plan limits are kept in lots and multiplied by
        /// 100 here. Example (sell): a limit of 10 lots is 1000 shares. Used = 300 sold + 200
        /// pending − 100 bought = 400, so room is 600. Capped by an available position of 500, the
        /// room is 500, and a request for 700 becomes 500 before rounding.
        /// </summary>
        int? GetCanOrderAmount(int entrustamount, EntrustBS bs)
        {

            double canordermount = 0;
            if (bs == EntrustBS.Sell)
            {
                var n = this.container.GetPendingOrdeAmount(EntrustBS.Sell);
                //计算可用数量，即已操作数+挂单数-已成交操作数
                canordermount = (container.CumulativeSellAmount + n - container.CumulativeBuyAmount);
                // Net usage can be negative when the other side has traded more. It is floored at
                // 0, so the full plan limit stays available.
                canordermount = canordermount > 0 ? canordermount : 0;
                //如果全程计划设置了上限
                if (container.TradePrepareSetting.SellAmount != null)
                {
                    //判断是否超过计划上下限
                    canordermount = canordermount > (this.container.TradePrepareSetting.SellAmount.Value * 100) ? 0 : ((this.container.TradePrepareSetting.SellAmount.Value * 100) - canordermount);

                }
                else
                {

                    // With no sell limit set, only the position cap below applies.
                    canordermount = int.MaxValue;
                }
                //配计算可用头寸比较
                canordermount = Math.Min(canordermount, container.AvailablePosition);
            }
            else
            {
                var n = this.container.GetPendingOrdeAmount(EntrustBS.Buy);
                //计算可用数量，即已成交数+挂单数-已操作撤单数
                canordermount = (container.CumulativeBuyAmount + n - container.CumulativeSellAmount);
                canordermount = canordermount > 0 ? canordermount : 0;
                //如果全程计划设置了上限
                if (container.TradePrepareSetting.BuyAmount != null)
                {
                    //判断是否超过计划上下限
                    canordermount = canordermount > (this.container.TradePrepareSetting.BuyAmount.Value * 100) ? 0 : ((this.container.TradePrepareSetting.BuyAmount.Value * 100) - canordermount);

                }
                else
                {

                    canordermount = int.MaxValue;
                }
                //配计算可用头寸比较
                canordermount = Math.Min(entrustamount, canordermount);
                // The buy side also keeps a total-position ceiling: limit×100 minus the current
                // position minus pending buys. Example: 50 lots = 5000 − 3000 − 500 leaves 1500.
                if (container.TradePrepareSetting.PositionLimitValue != null)
                {
                    var left = container.TradePrepareSetting.PositionLimitValue.Value * 100 - container.AvailablePosition - n;
                    if (left <= 0)
                    {
                        canordermount = 0;
                    }
                    else
                    {
                        canordermount = Math.Min(canordermount, left);
                    }

                }
            }
            // The request is only ever lowered here, never raised.
            entrustamount = entrustamount <= canordermount ? entrustamount : (int)canordermount;

            entrustamount = Utility.Round(entrustamount, RoundType.Single, 100);
            return entrustamount;
        }

        public override void Withdraw(bool? isNormalDirection=null)
        {
            // Each cached order is looked up by underlying code plus entrust key. Entries with no
            // report are skipped and keep their flags.
            foreach (var item in this.EntrustManager.Values)
            {
                var response = SELLAFENContext.EntrustData.GetResponse(container.UnderlyingCode + item.EntrsutKey, ((QCControl)container.Container).GetAccount(OptionGroupAccountType.Stock));
                if (response == null) continue;
                var entrustbs = EntrustBS.Buy;
                // && binds tighter than ||. The side becomes Sell for a High trigger with a normal
                // direction or a Low trigger with a reversed one, and stays Buy otherwise.
                if (isNormalDirection == true && TriggerType == TriggersType.High || isNormalDirection == false && TriggerType == TriggersType.Low)
                {
                    entrustbs = EntrustBS.Sell;
                }
                if (ArbitrageHelper.IsStockOnTrading(response.EntrustStatus))
                {
                    // 仅买入多仓或卖出空仓
                    if (!isNormalDirection.HasValue || (isNormalDirection != null && entrustbs == response.EntrustBS))
                    {
                        var info = (StockEntrustQueryResponse)response;
                        SELLAFENContext.EntrustData.StockWithdrawAsyc(new StockWithdrawEntrustRequest { EntrustNo = info.EntrustNo, Code = info.StockCode }, new TriggerInfos(((QCControl)container.Container).GetAccount(OptionGroupAccountType.Stock)));
                    }

                }
                // Every order looked up is marked withdrawn and no longer needing a withdraw, even
                // if it was finished or skipped by the side filter. Its later cancel report then
                // does not pause the monitor, and dealStockLevel does nothing for it.
                item.NeedWithdrawed = false;
                item.isWithdrawed = true;
            }


        }
        StockEntrustResponse SendEntructRequest(double price, int amount, EntrustBS bs, GridTradeOrderType type, bool isStopLevel = false, bool isNeedPoint = false, bool isNeedCache = true)
        {

            int? n = GetCanOrderAmount(amount, bs);
            // A zero quantity returns an error response without sending anything and without
            // pausing the monitor.
            if (n == null || n == 0) return new StockEntrustResponse { HasError = true, ErrorInfo = "下单数量为0" };
            amount = Math.Min(n.Value, amount);//终止买入下单数量
            if (amount == 0) return new StockEntrustResponse { HasError = true, ErrorInfo = "委托数量计算为0" };
            var request = new StockEntrustRequest();
            request.StockCode = container.UnderlyingCode;
            request.EntrustAmount = amount;
            request.EntrustBS = bs;
            request.Account = ((QCControl)container.Container).GetAccount(OptionGroupAccountType.Stock).AccountID;

            request.EntrustPrice = price;
            request.ExchangeType = container.Market;

            request.BatchNo = SELLAFENContext.EntrustData.GetBatchNo(88, 9);
            request.ModelID = "88";
            // The order is tagged with the underlying as strategy id, the trigger value as trigger
            // id and the order type name.
            var response = SELLAFENContext.EntrustData.StockEntrust(request, new TriggerInfos(((QCControl)this.container.Container).GetAccount(OptionGroupAccountType.Stock)) { ModelId = "88", StrategyID = container.UnderlyingCode, TriggerId = TriggerValue.ToString(), TriggerInfo = type.ToString() },true);

            if (!response.HasError)
            {
                // Only cached sends count toward the manager totals, the container's entrust
                // amount, the stock-level set and EntrustManager. Without these entries,
                // DealResponse and GridEndStopLossOrderProcess cannot find the order.
                if (isNeedCache)
                {
                    if (bs == EntrustBS.Buy)
                    {
                        BuyManger.AddEntrsut(amount);
                    }
                    else
                    {
                        SellManger.AddEntrsut(amount);
                    }
                }

                // The time of day is packed into an int as HHmmss. Example: 09:35:07 becomes
                // 93507.
                container.AddDealInfo(int.Parse(DateTime.Now.ToString("HHmmss")), bs, null, amount, price, response.EntrustNo.ToString(), 0, 0, type, ((QCControl)this.container.Container).GetAccount(OptionGroupAccountType.Stock));

                if (isNeedCache)
                {
                    container.AddEntrustAmount(amount, bs);
                    if (isStopLevel)
                        this.setStockLevel.Add(response.EntrustNo);
                    this.BSDirection = bs;


                    var gTEntrustInfo = new GTEntrustInfo { EntrsutKey = response.EntrustNo.ToString(), isWithdrawed = false, NeedWithdrawed = isStopLevel };

                    // TryAdd keeps any entry already stored under the same entrust number.
                    this.EntrustManager.TryAdd(response.EntrustNo.ToString(), gTEntrustInfo);
                }
                // This subscription is what routes the order's later reports into UpdateResponse.
                SELLAFENContext.EntrustData.AddSubscriber(response.StockCode + response.EntrustNo, this, EntrustKeyType.Stock);


                ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的:{0}，报价:{1},报单编号{2}，方向:{3}，数量:{4}，触发值{5}", new object[] { container.UnderlyingCode, price, response.EntrustNo, bs, amount, TriggerValue }), HSLogLevel.Spec);
            }
            else
            {
                ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的:{0}，报单错误,系统已暂停，错误信息:{1}", this.container.UnderlyingCode, response.ErrorInfo), HSLogLevel.Error);
                // Any rejected send pauses the whole monitor. Callers only decide what else to log
                // or throw.
                this.container.Stop();
            }
            return response;
        }

        void GridEndStopLossOrderProcess(bool isAddPoint, StockEntrustResponse response, bool isEndProcess)
        {
            if (response == null || response.HasError) return;
            // Expects the order to be in EntrustManager already, which holds for sends made with
            // isNeedCache true. The flags tell DealResponse whether the first fill should add a
            // point.
            var item = this.EntrustManager[response.EntrustNo.ToString()];
            if (isAddPoint == false)
            {
                item.IsNeedAddPoint = false;
                item.IsAddedPonit = false;
            }
            else
            {
                item.IsNeedAddPoint = true;
                item.IsAddedPonit = false;
            }

        }
        public override void RushEntrust()
        {
            // Rush quantity is plan minus filled plus rotation. When nothing remains, only a
            // warning is logged.
            if (this.PlanAmount - this.BusinessAmount + this.RotationNumber <= 0)
            {
                ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的{0}全触发值{1}计划金额为0，无法完成抢单", this.container.UnderlyingCode, this.TriggerValue), HSLogLevel.Warn);
                return;
            }
            // Cancels all working orders first. Withdraw also marks them, so their cancel reports
            // do not pause the monitor.
            this.Withdraw();
            var deal = (this.TriggerType == TriggersType.High) ? EntrustBS.Sell : EntrustBS.Buy;

            // Priced from the snapshot with CommissionType.AheadTheNumber and offset 0 on the
            // trigger's own side. The order is sent as stock-level, so it joins the timed withdraw
            // and reorder cycle.
            var response = this.SendEntructRequest(ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(this.container.UnderlyingCode, container.Market), deal, CommissionType.AheadTheNumber, 0),
                this.PlanAmount - this.BusinessAmount + this.RotationNumber, deal, GridTradeOrderType.RushOrder,true ,true ,true );
            if (!response.HasError)
                this.GridEndStopLossOrderProcess(true, response,true );
            else
                ((QCControl)container.Container).LogRegion.AddLog(string.Format("抢单报单失败，报单信息：{0}", response == null ? "" : response.ErrorInfo), HSLogLevel.Error);
        }

        /// <summary>
        /// 单全正反向委托
        /// </summary>
        /// <param name="isOpen"> true开仓  false平仓</param>
        public override void ReverseEntrust(bool isOpen)
        {
            Withdraw();
            // Waiting runs on a background task so the caller is not held up. The report list is
            // read under the same lock DealResponse uses.
            Task.Factory.StartNew(() =>
            {
                DateTime dt = DateTime.Now;
                bool isTimeOut = false;
                while (true)
                {
                    Thread.Sleep(500);
                    StockEntrustQueryResponse r;
                    lock (this)
                    {
                        r = this.lstResponse.FirstOrDefault(e => ArbitrageHelper.IsStockOnTrading(e));
                    }
                    if (r == null)
                    {
                        // isTimeOut is set when no working order remains. The warning below is
                        // therefore logged only when the 6-second limit ran out with orders still
                        // working, and the reverse order is sent in both cases.
                        isTimeOut = true;
                        break;
                    }
                    if (dt.AddSeconds(6) < DateTime.Now)
                    {
                        break;
                    }
                }
                if (!isTimeOut)
                    ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的{0}由于存在未成交委托下单操作：反向委托需等待未成交委托完成后在挂单", this.container.UnderlyingCode), HSLogLevel.Warn);

                //挂单方向设置为相反方向
                var entrustbs = EntrustBS.Sell;
                // The reverse side is opposite to the trigger's own side: Buy for High, Sell
                // otherwise.
                if (this.TriggerType == TriggersType.High)
                    entrustbs = EntrustBS.Buy;
                // 减去已反向操作的，考虑时间等原因
                int amount = Utility.Round((this.BusinessAmount - this.RotationNumber) / ((int)this.container.TradePrepareSetting.ReverseAmount + 1), RoundType.Normal, 100);
                if (amount <= 0) return;


                var gridTradeOrderType = GridTradeOrderType.Reverse;
                {
                    // The send runs on the container's event queue, the same path that handles
                    // reports.
                    container.oEventQueue.AddEvent(0, null, response1 =>
                    {
                        var response = this.SendEntructRequest(ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(this.container.UnderlyingCode, container.Market), entrustbs, CommissionType.AheadTheNumber, 0), amount, entrustbs, gridTradeOrderType, true, true, true);
                        if (response != null & !response.HasError)
                        {
                            this.dicClosePrice.Add(response.EntrustNo.ToString(), this.TriggerValue);
                            this.GridEndStopLossOrderProcess(true, response,true );

                        }
                        else
                        {
                            ((QCControl)container.Container).LogRegion.AddLog(string.Format("反向委托报单失败，报单信息：{0}", response == null ? "" : response.ErrorInfo), HSLogLevel.Error);
                        }
                    });

                }


            });
        }
        public override void BreakTrigger()
        {
            Task.Factory.StartNew(() =>
            {
                // This waits at most 5×300 ms and stops early once no working order is left. It
                // then sends the part filled beyond rotation back in the opposite direction.
                int n = 5;
                while (n-- > 0)
                {
                    lock (this)
                    {
                        if (!this.lstResponse.Exists(e => ArbitrageHelper.IsStockOnTrading(e.EntrustStatus)))
                        {
                            break;
                        }
                    }
                    Thread.Sleep(300);
                }

                // Sizing and sending happen under the lock, so DealResponse cannot change
                // BusinessAmount or the lists halfway through. Trigger types other than High and
                // Low send nothing.
                lock (this)
                {
                    if (this.TriggerType == TriggersType.High)
                    {
                        //超出部分
                        if (this.BusinessAmount > this.RotationNumber)
                        {
                            // The buy uses the buy handicap price. Its close price is the trigger
                            // value, and its first fill adds a point.
                            var response = this.SendEntructRequest(GetEntrustPrice(EntrustBS.Buy), this.BusinessAmount - this.RotationNumber, EntrustBS.Buy, GridTradeOrderType.OverEndProfit, true, true, true);
                            if (response != null && !response.HasError)
                            {
                                this.dicClosePrice.Add(response.EntrustNo.ToString(), this.TriggerValue);
                                this.GridEndStopLossOrderProcess(true, response, false);
                            }
                        }


                    }
                    else if (this.TriggerType == TriggersType.Low)
                    {
                        //超出部分
                        if (this.BusinessAmount > this.RotationNumber)
                        {
                            // Low triggers sell the excess instead, at the sell handicap price.
                            var response = this.SendEntructRequest(GetEntrustPrice(EntrustBS.Sell), this.BusinessAmount - this.RotationNumber, EntrustBS.Sell, GridTradeOrderType.OverEndProfit, true, true, true);
                            if (response != null && !response.HasError)
                            {
                                this.dicClosePrice.Add(response.EntrustNo.ToString(), this.TriggerValue);
                                this.GridEndStopLossOrderProcess(true, response, false);
                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// 定时更新
        /// </summary>
        public override void Update()
        {
            // Reports are split by side. Any side other than Sell counts as a buy.
            List<StockEntrustQueryResponse> sbuyitems = new List<StockEntrustQueryResponse>();
            List<StockEntrustQueryResponse> ssellitems = new List<StockEntrustQueryResponse>();
            // Reads the report list without the lock that DealResponse holds while it changes the
            // list.
            foreach (var item in this.lstResponse)
            {
                if (item.EntrustBS == EntrustBS.Sell)
                {
                    ssellitems.Add(item);
                }
                else
                {
                    sbuyitems.Add(item);
                }
            }
            if (this.TriggerType == TriggersType.High)
            {
                //检测已成交的买入数量
                double bb = sbuyitems.Sum(e => e.BusinessAmount);
                //检测已成交的买入金额
                double bscost = sbuyitems.Sum(e => e.BusinessAmount * e.BusinessPrice);
                double ss = 0;
                double sscost = 0;
                // Sells are taken in list order until the running sold quantity reaches the total
                // bought. The sell that crosses is counted in full. Example: buys 300 + 200 give
                // bb = 500. Sells of 200, 400 and 100 stop after 600, so RotationNumber = 1100 and
                // the third sell is not counted.
                foreach (var item in ssellitems)
                {
                    if (ss >= bb)
                    {
                        break;
                    }
                    sscost += item.BusinessAmount * item.BusinessPrice;
                    ss += item.BusinessAmount;
                }

                this.RotationNumber = (int)(bb + ss);
                // Rotation profit is sale proceeds minus purchase cost, each as the sum of
                // quantity × fill price.
                this.RotationProfitLoss = sscost - bscost;
            }
            else
            {
                //检测已成交的买入数量
                double bb = sbuyitems.Sum(e => e.BusinessAmount);
                //检测已成交的买入金额
                double bscost = sbuyitems.Sum(e => e.BusinessAmount * e.BusinessPrice);
                double ss = 0;
                double sscost = 0;
                foreach (var item in ssellitems)
                {
                    if (ss >= bb)
                    {
                        break;
                    }
                    sscost += item.BusinessAmount * item.BusinessPrice;
                    ss += item.BusinessAmount;
                }

                this.RotationNumber = (int)(ss + bb);
                this.RotationProfitLoss = sscost - bscost;
            }
        }
        /// <summary>
        /// 定时状态检测
        /// </summary>
        public override void EndProfitOrder()
        {
            try
            {
                lock (this)
                {
                    // n is the pending quantity on the counter side: buys for a High trigger,
                    // sells for a Low one.
                    int n = this.TriggerType == TriggersType.High ? this.BuyManger.EntrustAmount : this.SellManger.EntrustAmount;
                    // When fills exceed pending counter orders plus rotation, the difference is
                    // sent as a counter order. Example: 800 − 300 − 200 = 300.
                    if (BusinessAmount > (n + this.RotationNumber))
                    {
                        ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的{0}由于全程止盈触发值{1}无全程止盈成交，进入检测执行", container.UnderlyingCode, TriggerValue), HSLogLevel.Spec);
                        var bs = TriggerType == TriggersType.High ? EntrustBS.Buy : EntrustBS.Sell;
                        var bs1 = TriggerType == TriggersType.High ? EntrustBS.Sell : EntrustBS.Buy;


                        // As in DealResponse, the end-profit price is asked for with the trigger's
                        // own side, while the order itself goes the other way.
                        var endprice = container.GetEndProfitValue(TriggerValue, bs1, this);


                        var response = this.SendEntructRequest(endprice, this.BusinessAmount - n - this.RotationNumber, bs, GridTradeOrderType.EndProfit, false, false, true);


                        // A failed send has already paused the monitor in SendEntructRequest. Here
                        // it is also logged as a warning.
                        if (response.HasError)
                        {
                            ((QCControl)container.Container).LogRegion.AddLog(string.Format("标的{0}全程止盈末端检测下单失败,触发值{1}，错误信息：{2}", container.UnderlyingCode, this.TriggerValue, response.ErrorInfo), HSLogLevel.Warn);
                        }
                        else
                        {
                            this.dicClosePrice.Add(response.EntrustNo.ToString(), this.TriggerValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }
        public override void ReSubscribe()
        {
            foreach (var item in this.lstResponse)
            {
                // After a reconnect or reload, only orders still working are subscribed again,
                // under the key each report gives.
                if (ArbitrageHelper.IsStockOnTrading(item))
                {
                    SELLAFENContext.EntrustData.AddSubscriber(item.GetEntrustKey(), this, EntrustKeyType.Stock);
                }
            }
        }
    }


}
