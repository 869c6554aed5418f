/*
 * Runs one grid-trading trigger for options, placing, tracking, withdrawing and re-placing orders
 * through either the stock-option calls (when IsStockOption is true) or the futures calls.
 * DoEntrust sends an order, registers it in EntrustManager and subscribes this object to its
 * updates. Updates arrive in UpdateResponse, which queues OptionUpdateRESPONSE on
 * container.oEventQueue. That method, under lock(this), replaces the order's entry in
 * _entrustList, updates counters and points, may stop the container, and may schedule a timed
 * withdraw and re-order through IntervalWithdraw. _entrustList is serialized with the trigger so
 * that ReSubscribe can re-register still-trading orders after a restart, and ReverseEntrust
 * withdraws open orders before it places a reverse order.
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 期权交易逻辑
    /// </summary>
    public class GTOptionsTriggerItem : GTFuturesTriggerItem
    {
        /// <summary>
        /// 委托队列
        /// </summary>
        [JsonProperty]
        private List<QueryResponse> _entrustList;

        /// <summary>
        /// 是否为商品期权
        /// </summary>
        public bool IsStockOption { get; set; }

        /// <summary>
        /// Starts _entrustList empty so that ReSubscribe, Withdraw and ManualRefresh can iterate it
        /// before any order has been placed.
        /// </summary>
        public GTOptionsTriggerItem()
        {
            _entrustList = new List<QueryResponse>();
        }

        /// <summary>
        /// 交易员结束交易
        /// </summary>
        public override void TodayFinished()
        {
            // Assigns a new list instead of clearing the old one, so a list returned earlier by
            // GetCacheResponse keeps its old entries.
            base.TodayFinished();
            //清空委托队列
            _entrustList = new List<QueryResponse>();
        }

        /// <summary>
        /// 重新进行订阅,重启时使用
        /// </summary>
        public override void ReSubscribe()
        {
            // Re-registers only orders whose stored status still counts as trading. The two
            // branches differ only in the key type, which must match the one used when the order
            // was first subscribed in FutureOptionEntrustDeal or StockOptionEntrustAdd.
            if (!IsStockOption)
            {
                foreach (var entrustInfo in _entrustList)
                {
                    //委托已经全部成交或部分撤单，则不再订阅
                    if (!ArbitrageHelper.IsStockOnTrading(entrustInfo.EntrustStatus))
                        continue;

                    SELLAFENContext.EntrustData.AddSubscriber(entrustInfo.GetEntrustKey(), this, EntrustKeyType.FutureEntrust);
                }
            }
            else
            {
                foreach (var entrustInfo in _entrustList)
                {
                    //委托已经全部成交或部分撤单，则不再订阅
                    if (!ArbitrageHelper.IsStockOnTrading(entrustInfo.EntrustStatus))
                        continue;
                    SELLAFENContext.EntrustData.AddSubscriber(entrustInfo.GetEntrustKey(), this, EntrustKeyType.OptionEntrust);
                }
            }
        }

        /// <summary>
        /// 更新委托查单信息的回调
        /// </summary>
        /// <param name="response"></param>
        protected void OptionUpdateRESPONSE(Response response)
        {
            // Any exception is logged and ends the update. Changes already made to _entrustList,
            // the counters or the container are not rolled back.
            try
            {
                // This is the same lock that ReverseEntrust takes while it polls _entrustList.
                lock (this)
                {
                    container.UpdateHold();
                    SELLAFENUserContext.Logger.LogDebug($"标的操作:[{container.UnderlyingCode}] 委托查单回调:[{JsonConvert.SerializeObject(response)}] 触点值:[{TriggerValue}]  response.hashcode:[{response.GetHashCode()}]", null);
                    QueryResponse item = null;
                    // The type of response must match IsStockOption, because later code casts the
                    // stored item back to that type in ReadDirectionOC, ManualRefresh and
                    // Withdraw. The stored value is the result of Clone, not the incoming object.
                    if (IsStockOption)
                        item = (response as OptionEntrustItem).Clone();
                    else
                        item = (response as FutureEntrustQueryResponse).Clone();

                    string key = item.GetEntrustKey();
                    // Orders placed with isNormalTrade false are not added to EntrustManager by
                    // the entrust methods below. Their updates therefore stop here unless
                    // EntrustManager already holds their key.
                    if (!EntrustManager.ContainsKey(key))
                    {
                        SELLAFENUserContext.Logger.LogDebug($"标的操作:[{container.UnderlyingCode}] 委托查询结果时 key 没有找到  key:[{key}] 触点值:[{TriggerValue}] ", null);
                        return;
                    }
                    QueryResponse oldItem = null;
                    oldItem = _entrustList.FirstOrDefault(el => el.GetEntrustKey() == key);

                    // Updates can arrive out of order, so one that reports a smaller filled amount
                    // than the stored entry is dropped. For example, with 3 stored as filled, an
                    // update reporting 2 is ignored, while one reporting 3 replaces the entry, so
                    // a status change with no new fill is still applied.
                    if (oldItem != null)
                    {
                        //根据已经成交的数量去判断更新顺序,防止委托队列数据错乱
                        if (oldItem.BusinessAmount > item.BusinessAmount) return;

                        _entrustList.Remove(oldItem);
                    }

                    _entrustList.Add(item);

                    // oldItem is null on the first update for a key. The same method is called
                    // again at the end with the new item on both sides.
                    container.GTUpdateResponse(oldItem, item);

                    var ee = EntrustManager[key];

                    // Adds a point once per order, on the first update that shows a fill with a
                    // positive price. IsAddedPonit keeps later fills from adding another point.
                    if (ee.IsNeedAddPoint && !ee.IsAddedPonit && item.BusinessAmount > 0 && item.BusinessPrice > 0)
                    {
                        var direct = ReadDirectionOC(item);

                        container.AddPoint(item.EntrustBS, direct, DateTime.Now, item.BusinessPrice);
                        ee.IsAddedPonit = true;
                    }

                    // Only the fill since the previous stored update is passed on. For example, if
                    // the old entry had 2 filled and the new one has 5, realAmount is 3; on the
                    // first update it is the whole filled amount.
                    var realAmount = item.BusinessAmount - (oldItem == null ? 0 : oldItem.BusinessAmount);
                    var realBalance = item.BusinessBalance - (oldItem == null ? 0 : oldItem.BusinessBalance);
                    RotationDeal(item, realAmount, oldItem);

                    // Any side other than Buy is counted by SellManger.
                    if (item.EntrustBS == EntrustBS.Buy)
                    {
                        //更新买次数
                        BuyManger.UpdateResponse(item);
                    }
                    else
                    {
                        //更新卖次数
                        SellManger.UpdateResponse(item);
                    }

                    var entrustInfo = new GTEntrustInfo();
                    // The out parameter replaces the instance created on the line above.
                    var isExisted = EntrustManager.TryGetValue(key, out entrustInfo);
                    //如果全部成交&&没有撤单,则停止交易,此时区分是否为手动停止交易
                    if (isExisted && !entrustInfo.isWithdrawed && (item.EntrustStatus == EntrustStatus.Filled || item.EntrustStatus == EntrustStatus.PartedFilledCancelled))
                    {
                        // A full fill, or a partial fill followed by cancellation, stops the
                        // container only when this code had not marked the order as withdrawn. An
                        // order marked by Withdraw or the timed withdraw keeps trading.
                        container.Stop();
                        container.Container.LogRegion.AddLog($"{container.UnderlyingCode}全部成交停止交易", HSLogLevel.Error);
                    }

                    if (item.EntrustStatus == EntrustStatus.Cancelled)
                    {
                        // A plain Cancelled status stops the container whether or not this code
                        // withdrew the order.
                        container.Stop();
                        container.Container.LogRegion.AddLog($"{container.UnderlyingCode}撤单损失停止交易", HSLogLevel.Error);
                    }

                    // Runs after the stop checks, so a re-order placed here can follow a stop made
                    // above.
                    IntervalWithdraw(isExisted, entrustInfo, item);

                    // Receives the same fill delta that RotationDeal got.
                    EndprofitDeal(item, realAmount);
                    container.GTUpdateResponse(item, item);
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString(),null);
            }
        }

        /// <summary>
        /// 取消交易
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            // Clears the list in place, unlike TodayFinished, so a list returned earlier by
            // GetCacheResponse is emptied too.
            _entrustList.Clear();
        }

        /// <summary>
        /// 读取委托的开平方向
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private FuturesDirection ReadDirectionOC(QueryResponse item)
        {
            // Stock-option items carry the open/close flag in EntrustOC, while futures items carry
            // it in FuturesDirection.
            return IsStockOption ? (item as OptionEntrustItem).EntrustOC : (item as FutureEntrustQueryResponse).FuturesDirection;
        }

        /// <summary>
        /// 追撤价差时的委托查单回调
        /// </summary>
        /// <param name="isExisted"></param>
        /// <param name="item"></param>
        /// <param name="info"></param>
        protected void IntervalWithdraw(bool isExisted, GTEntrustInfo item, QueryResponse info)
        {
            // Acts only on orders registered with NeedWithdrawed. An order that is no longer
            // trading may be re-placed, and one that is still trading gets a timed withdraw.
            if (isExisted && item.NeedWithdrawed)
            {
                //撤单丢失时重下
                if (!ArbitrageHelper.IsStockOnTrading(info.EntrustStatus))
                {
                    // Re-places the order only once, and only after this code withdrew it, when it
                    // ended partly filled and cancelled, or filled while WithdrawAction is
                    // RetentionTrade. The new order is for the unfilled remainder: for example, 10
                    // entrusted with 4 filled gives 6.
                    if (item.isWithdrawed && !item.isRedeem && (info.EntrustStatus == EntrustStatus.PartedFilledCancelled || (info.EntrustStatus == EntrustStatus.Filled && container.TradePrepareSetting.WithdrawAction == WithdrawMode.RetentionTrade)))
                    {
                        var list = Order(GetTriggerPrice(info.EntrustBS), (info.EntrustAmount - info.BusinessAmount), info.EntrustBS, GridTradeOrderType.Reorder, true, true);
                        // Set as soon as Order returns, even if every new order failed, so later
                        // updates for the old order cannot re-place it again.
                        item.isRedeem = true;
                        foreach (var entrust in list)
                        {
                            if (entrust.HasError == false)
                            {
                                if (entrust.HasError == false)
                                {
                                    // Each new order inherits the close price recorded for the
                                    // order it replaces, and the original order's side and
                                    // open/close direction are reused for its point.
                                    ClosePrice.Add(entrust.GetEntrustKey(), ClosePrice[info.GetEntrustKey()]);
                                }
                                AddPoint(false, entrust.GetEntrustKey(), info.EntrustBS, ReadDirectionOC(info), false);
                            }
                        }
                    }
                }
                else
                {
                    // Each trading update that arrives before the withdraw schedules its own
                    // timer. The check inside the callback skips the withdraw once isWithdrawed is
                    // set.
                    if (!item.isWithdrawed)  //第一次没成交则进入等待状态
                    {
                        // The deadline is Utility.AddTradeSeconds applied to the current time and
                        // WithdrawTime. The status tested in the callback is that of the captured
                        // info object, not of a later entry in _entrustList.
                        SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, container.TradePrepareSetting.WithdrawTime), e =>
                        {
                            //等待结束后仍未成交则撤单
                            if (!item.isWithdrawed && ArbitrageHelper.IsStockOnTrading(info.EntrustStatus))
                            {
                                // The withdraw call runs on a new task rather than inside the
                                // timer callback.
                                if (IsStockOption)
                                    Task.Factory.StartNew(() => WithdrawStockOption(item, info));
                                else
                                    Task.Factory.StartNew(() => WithdrawFuture(item, info));
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 撤销商品期权委托
        /// </summary>
        /// <param name="item"></param>
        /// <param name="info"></param>
        private void WithdrawStockOption(GTEntrustInfo item, QueryResponse info)
        {
            var entrustInfo = info as OptionEntrustItem;
            // Builds the withdraw request from the stored order's number and exchange, using the
            // stock-option group account.
            SELLAFENContext.EntrustData.StockOptionWithDraw(new StockOptionWithdrawRequest
            {
                EntrustNo = entrustInfo.EntrustNo,
                ExchangeType = entrustInfo.ExchangeType,
                ModelID = "SELLAFEN",
                Account = container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup).AccountID
            }, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup)));
            // Set after the withdraw call returns; the call's result is not read.
            item.isWithdrawed = true;
        }

        /// <summary>
        /// 撤销期货期权委托
        /// </summary>
        /// <param name="item"></param>
        /// <param name="info"></param>
        private void WithdrawFuture(GTEntrustInfo item, QueryResponse info)
        {
            var entrustInfo = info as FutureEntrustQueryResponse;
            // The futures withdraw request identifies the order by contract, front, session, order
            // reference and order number, all taken from the stored order.
            SELLAFENContext.EntrustData.FutureWithdraw(new FutureWithdrawRequset
            {
                ContractCode = entrustInfo.ContractCode,
                FrontId = entrustInfo.FrontId,
                OrderRef = entrustInfo.OrderRef,
                SessionId = entrustInfo.SessionId,
                EntrustNo = entrustInfo.EntrustNo,
                Account = container.Container.GetAccount(OptionGroupAccountType.FuturesGroup).AccountID
            }, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.FuturesGroup)));
            // As in WithdrawStockOption, the flag is set whatever the withdraw call returned.
            item.isWithdrawed = true;
        }

        /// <summary>
        /// 手动刷新
        /// </summary>
        public override void ManualRefresh()
        {
            // Asks for a fresh query of every stored order that is still trading. Nothing is
            // queried when the matching account is missing.
            if (IsStockOption)
            {
                var account = container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup);
                if (account == null)
                    return;
                foreach (var entrustInfo in _entrustList)
                {
                    var optionInfo = entrustInfo as OptionEntrustItem;
                    if (ArbitrageHelper.IsStockOnTrading(entrustInfo.EntrustStatus))
                    {
                        // A failed query for one order is logged as a warning, and the loop moves
                        // on to the next order.
                        try
                        {
                            SELLAFENContext.EntrustData.QueryOptioneEntrustByEntrustNo(account, optionInfo.EntrustNo);
                        }
                        catch
                        {
                            SELLAFENUserContext.Logger.LogWarn("查询委托失败:" + JsonConvert.SerializeObject(entrustInfo),null);
                        }
                    }
                }
            }
            else
            {
                var account = container.Container.GetAccount(OptionGroupAccountType.FuturesGroup);
                if (account == null)
                    return;
                foreach (var entrustInfo in _entrustList)
                {
                    //委托已经全部成交或部分撤单，则不再订阅
                    if (!ArbitrageHelper.IsStockOnTrading(entrustInfo.EntrustStatus))
                        continue;

                    var info = entrustInfo as FutureEntrustQueryResponse;
                    try
                    {
                        // Unlike the withdraw requests, this query takes the account from the
                        // stored order's AccountID.
                        SELLAFENContext.EntrustData.QueryFutureEntrustByEntrustNo(account, new FutureQryEntrustRequest()
                        {
                            ContractCode = info.ContractCode,
                            EntrustNo = info.EntrustNo,
                            ExchangeType = info.ExchangeType,
                            FrontId = info.FrontId,
                            Account = info.AccountID,
                            SessionId = info.SessionId,
                            OrderRef=info.OrderRef
                        });
                    }
                    catch
                    {
                        SELLAFENUserContext.Logger.LogWarn("查询委托失败:" + JsonConvert.SerializeObject(entrustInfo),null);
                    }
                }
            }
        }
        /// <summary>
        /// 更新响应结果
        /// </summary>
        /// <param name="response"></param>
        public override void UpdateResponse(QueryResponse response)
        {
            // Only queues the work, so the caller returns before _entrustList changes. All updates
            // run in queue order through OptionUpdateRESPONSE.
            container.oEventQueue.AddEvent(0, null, es => this.OptionUpdateRESPONSE(response));
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later updates and clears.
        /// </summary>
        protected override List<QueryResponse> GetCacheResponse()
        {
            return _entrustList;
        }

        /// <summary>
        /// Sends one order and returns it as a QueryResponse. The response is converted before the
        /// error check. On error, the container is stopped and a bare QueryResponse with only
        /// HasError set is returned, so no key is registered or subscribed. On success, the order
        /// is registered and subscribed before the converted item is returned.
        /// </summary>
        protected override QueryResponse DoEntrust(int amount, double price, FuturesDirection direction, EntrustBS entrustBS, GridTradeOrderType Describer, bool needWithdraw = false, bool isNormalTrade = true)
        {
            if (IsStockOption)
            {
                // The container must be a GTOptionMonitorItem; otherwise the as cast yields null
                // and reading OrderMarket throws. OrderCode is used for both ContractCode and
                // OptionCode.
                var request = new StockOptionEntrustRequest
                {
                    ContractCode = container.OrderCode,
                    EntrustAmount = amount,
                    EntrustBS = entrustBS,
                    EntrustPrice = price,
                    ExchangeType = (container as GTOptionMonitorItem).OrderMarket,
                    EntrustOC = direction,
                    ModelID = "SELLAFEN",
                    CoveredFlag = CoveredFlag.Uncovered,
                    OptionCode = container.OrderCode
                };

                // The TriggerInfos tag the order with the underlying code as strategy,
                // TriggerValue as trigger and the order type as info.
                var response = SELLAFENContext.EntrustData.StockOptionEntrust(request, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup))
                {
                    ModelId = "SELLAFEN",
                    StrategyID = container.UnderlyingCode,
                    TriggerId = TriggerValue.ToString(),
                    TriggerInfo = Describer.ToString()
                }, true);


                var item = ArbitrageHelper.ConvertStockOptionResponse(response, request);

                if (response.HasError)
                {
                    container.Container.LogRegion.AddLog($"{container.UnderlyingCode}下单失败:{response.ErrorInfo} {JsonConvert.SerializeObject(request)}",HSLogLevel.Error);
                    container.Stop();
                    return new QueryResponse { HasError = true };
                }

                // The trade log shows the stock-option order number here, while the futures branch
                // logs OrderRef.
                container.Container.LogRegion.AddLog($"{container.UnderlyingCode}下单价格[{price}] 委托号[{response.EntrustNo}] 委托方向:[{entrustBS}] 委托数量[{amount}] 触点值[{TriggerValue}] 委托类型[{Describer}]", HSLogLevel.Trade);
                // The key comes from the converted item, while the futures branch builds its key
                // from the raw response.
                StockOptionEntrustAdd(request, item, isNormalTrade, Describer, needWithdraw);
                return item;
            }
            else
            {
                var request = new FutureEntrustRequest
                {
                    ContractCode = container.OrderCode,
                    EntrustAmount = amount,
                    EntrustBS = entrustBS,
                    EntrustPrice = price,
                    ExchangeType = (container as GTOptionMonitorItem).OrderMarket,
                    FuturesDirection = direction,
                    ModelID = "SELLAFEN"
                };

                var response = SELLAFENContext.EntrustData.FutuEntrust(request, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.FuturesGroup))
                {
                    ModelId = "SELLAFEN",
                    StrategyID = container.UnderlyingCode,
                    TriggerId = TriggerValue.ToString(),
                    TriggerInfo = Describer.ToString()
                }, true);

                var item = ArbitrageHelper.ConvertFutureResponse(response, request);

                if (response.HasError)
                {
                    container.Container.LogRegion.AddLog($"{container.UnderlyingCode}下单失败:{response.ErrorInfo} {JsonConvert.SerializeObject(request)}",HSLogLevel.Error);
                    container.Stop();
                    return new QueryResponse { HasError = true };
                }

                container.Container.LogRegion.AddLog($"{container.UnderlyingCode}下单价格[{price}] 委托号[{response.OrderRef}] 委托方向:[{entrustBS}] 委托数量[{amount}] 触点值[{TriggerValue}] 委托类型[{Describer}]", HSLogLevel.Trade);
                FutureOptionEntrustDeal(request, response, isNormalTrade, Describer, needWithdraw);
                return item;
            }
        }

        /// <summary>
        /// 期权下单后的操作
        /// </summary>
        /// <param name="request"></param>
        /// <param name="item"></param>
        /// <param name="isNormalTrade"></param>
        /// <param name="Describer"></param>
        /// <param name="needWithdraw"></param>
        private void StockOptionEntrustAdd(StockOptionEntrustRequest request, OptionEntrustItem item, bool isNormalTrade, GridTradeOrderType Describer, bool needWithdraw)
        {
            // Only normal trades set BSDirection, enter EntrustManager and count toward the buy or
            // sell totals. Every successful order is subscribed and recorded as a deal.
            string key = item.GetEntrustKey();
            if (isNormalTrade)
            {
                BSDirection = request.EntrustBS;

                // s is false only in RevertTrade mode. For example, needWithdraw true with
                // RevertTrade gives NeedWithdrawed false, so IntervalWithdraw ignores the order.
                var s = container.TradePrepareSetting.WithdrawAction == WithdrawMode.RevertTrade ? false : true;
                // TryAdd keeps an existing entry when the key is already present, so a repeated
                // key does not reset its withdraw flags.
                EntrustManager.TryAdd(key, new GTEntrustInfo()
                {
                    EntrsutKey = key,
                    isWithdrawed = false,
                    NeedWithdrawed = needWithdraw && s
                });

                if (request.EntrustBS == EntrustBS.Buy)
                {
                    BuyManger.AddEntrsut(request.EntrustAmount);
                }
                else
                {
                    SellManger.AddEntrsut(request.EntrustAmount);
                }
            }

            // Stock-option orders are subscribed with the OptionEntrust key type, as in
            // ReSubscribe.
            SELLAFENContext.EntrustData.AddSubscriber(key, this, EntrustKeyType.OptionEntrust);
            // The date argument is the month and day as a number, for example 7 March gives
            // "0307", which parses to 307.
            container.AddDealInfo(int.Parse(DateTime.Now.ToString("MMdd")), request.EntrustBS, request.EntrustOC, request.EntrustAmount, request.EntrustPrice, key, 0, 0, Describer, GetEntrustAccount());
        }

        /// <summary>
        /// 期权下单后的操作
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="isNormalTrade"></param>
        protected void FutureOptionEntrustDeal(FutureEntrustRequest request, FutureEntrustResponse response, bool isNormalTrade, GridTradeOrderType Describer, bool needWithdraw)
        {
            // Futures orders are keyed by ArbitrageHelper.GetFutureKey on the response. Updates
            // must produce the same key through GetEntrustKey, or OptionUpdateRESPONSE drops them.
            string key = ArbitrageHelper.GetFutureKey(response);

            if (isNormalTrade)
            {
                BSDirection = request.EntrustBS;

                // The same rule as in StockOptionEntrustAdd applies: orders never get a timed
                // withdraw in RevertTrade mode.
                var s = container.TradePrepareSetting.WithdrawAction == WithdrawMode.RevertTrade ? false : true;
                EntrustManager.TryAdd(key, new GTEntrustInfo()
                {
                    EntrsutKey = key,
                    isWithdrawed = false,
                    NeedWithdrawed = needWithdraw && s
                });

                if (request.EntrustBS == EntrustBS.Buy)
                {
                    //更新买次数
                    BuyManger.AddEntrsut(request.EntrustAmount);
                }
                else
                {
                    //更新卖次数
                    SellManger.AddEntrsut(request.EntrustAmount);
                }
            }

            // Subscribes with the FutureEntrust key type, which ReSubscribe also uses for this
            // branch.
            SELLAFENContext.EntrustData.AddSubscriber(key, this, EntrustKeyType.FutureEntrust);
            container.AddDealInfo(int.Parse(DateTime.Now.ToString("MMdd")), request.EntrustBS, request.FuturesDirection, request.EntrustAmount, request.EntrustPrice, key, 0, 0, Describer, GetEntrustAccount());
        }

        /// <summary>
        /// Chooses the account by IsStockOption and may return null when the container has no such
        /// account.
        /// </summary>
        private Account GetEntrustAccount()
        {
            Account eAccount = null;
            if (IsStockOption)
                eAccount = container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup);
            else
                eAccount = container.Container.GetAccount(OptionGroupAccountType.FuturesGroup);
            return eAccount;
        }

        /// <summary>
        /// 反手
        /// </summary>
        /// <param name="isOpen"></param>
        public override void ReverseEntrust(bool isOpen)
        {
            // Open orders are withdrawn first. The wait below polls every 500 ms for up to about 6
            // seconds until no stored order is still trading; it reads _entrustList under the
            // update lock.
            Withdraw();
            Task.Factory.StartNew(() =>
            {
                var nowTime = DateTime.Now;
                var isTimeOut = false;
                while (true)
                {
                    System.Threading.Thread.Sleep(500);
                    QueryResponse noTrade;
                    lock (this)
                    {
                        noTrade = _entrustList.FirstOrDefault(el => ArbitrageHelper.IsStockOnTrading(el.EntrustStatus));
                    }
                    if (noTrade == null)
                    {
                        // isTimeOut ends up true only when no stored order is still trading, which
                        // is why the warning below fires when it stays false.
                        isTimeOut = true;
                        break;
                    }

                    if (nowTime.AddSeconds(6) < DateTime.Now)
                    {
                        break;
                    }
                }

                // Only a warning is logged; the reverse order is still placed even when orders
                // remain open.
                if (!isTimeOut)
                    container.Container.LogRegion.AddLog($"标的{container.UnderlyingCode}有未撤的委托,请手动撤单后在进行反手操作", HSLogLevel.Warn);

                // The reverse side is Sell, or Buy for a High trigger.
                var entrustBs = EntrustBS.Sell;
                if (TriggerType == TriggersType.High)//高触点方向与触达方向相反
                {
                    entrustBs = EntrustBS.Buy;
                }

                // The position left after rotation is split into ReverseAmount + 1 parts and
                // rounded up. For example, BusinessAmount 10, RotationNumber 2 and ReverseAmount 3
                // give 8 / 4 = 2.
                var amount = Utility.Round((BusinessAmount - RotationNumber) / ((int)container.TradePrepareSetting.ReverseAmount + 1d), RoundType.Ceiling, 1);

                // Nothing is ordered when no position is left after rotation, for example when
                // BusinessAmount equals RotationNumber.
                if (amount <= 0)
                    return;

                // The price comes from the current snapshot of the underlying, and the direction
                // is Open when IsLockedPosition is set, otherwise Close.
                var price = ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(container.UnderlyingCode, container.Market), entrustBs, CommissionType.Down3, 0);
                var direction = container.TradePrepareSetting.IsLockedPosition ? FuturesDirection.Open : FuturesDirection.Close;

                // The order is placed on container.oEventQueue, so it runs in sequence with queued
                // updates rather than on this background task.
                container.oEventQueue.AddEvent(0, null, e =>
                {
                    var entrustList = Order(price, amount, entrustBs, GridTradeOrderType.Reverse, true, true);
                    foreach (var entrustItem in entrustList)
                    {
                        if (entrustItem != null && entrustItem.HasError == false)
                        {
                            // Each reverse order records TriggerValue as its close price. Failed
                            // or null results are logged, with empty text for a null result.
                            ClosePrice.Add(entrustItem.GetEntrustKey(), TriggerValue);
                            AddPoint(true, entrustItem.GetEntrustKey(), entrustBs, direction, true);
                        }
                        else
                        {
                            container.Container.LogRegion.AddLog($"{((entrustItem == null) ? "" : entrustItem.ErrorInfo)}", HSLogLevel.Error);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 撤单方法
        /// </summary>
        /// <param name="isNormalDirection"></param>
        /// <returns></returns>
        public override void Withdraw(bool? isNormalDirection = null)
        {
            if (IsStockOption)
            {
                // Withdraw does not take the update lock, so it works from a snapshot; orders
                // added during the loop are not withdrawn.
                var cacheList = _entrustList.ToList();
                // This branch iterates the cacheList copy made above it.
                foreach (var entrust in cacheList)
                {
                    var entrustInfo = entrust as OptionEntrustItem;
                    if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))//撤单死单为特例可以只接受无需撤单
                    {
                        var eDirection = EntrustBS.Buy;

                        // With isNormalDirection null, every trading order is withdrawn. Otherwise
                        // only one side is: Sell for (true, High) or (false, Low), and Buy for the
                        // other two cases. For example, true with a Low trigger withdraws only buy
                        // orders.
                        if (isNormalDirection == true && TriggerType == TriggersType.High || isNormalDirection == false && TriggerType == TriggersType.Low)
                        {
                            eDirection = EntrustBS.Sell;
                        }

                        if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                        {
                            if (!isNormalDirection.HasValue || eDirection == entrust.EntrustBS)
                            {
                                GTEntrustInfo gTEntrustInfo = null;
                                if (EntrustManager.TryGetValue(entrust.GetEntrustKey(), out gTEntrustInfo))
                                {
                                    // The order is marked before the request is sent. Its later
                                    // fill or partial cancel then skips the stop in
                                    // OptionUpdateRESPONSE and, for NeedWithdrawed orders, can
                                    // trigger a re-order in IntervalWithdraw.
                                    gTEntrustInfo.isWithdrawed = true;
                                }

                                // The account comes from casting container.Container to GridTrade,
                                // so that cast must succeed. The withdraw response is not checked.
                                var response = SELLAFENContext.EntrustData.StockOptionWithDraw(new StockOptionWithdrawRequest
                                {
                                    EntrustNo = entrustInfo.EntrustNo,
                                    ExchangeType = entrustInfo.ExchangeType,
                                    ModelID = "SELLAFEN",
                                    Account = (container.Container as GridTrade).GetAccount(OptionGroupAccountType.StockOptionGroup).AccountID
                                }, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.StockOptionGroup)));
                            }
                        }
                    }
                }
            }
            else
            {
                var cacheList = _entrustList.ToList();

                foreach (var entrust in cacheList)
                {
                    var entrustInfo = entrust as FutureEntrustQueryResponse;
                    //撤单死单为特例可以只接受无需撤单
                    if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                    {
                        var eDirection = EntrustBS.Buy;

                        // The side selection follows the same rule as the stock-option branch.
                        if (isNormalDirection == true && TriggerType == TriggersType.High || isNormalDirection == false && TriggerType == TriggersType.Low)
                        {
                            eDirection = EntrustBS.Sell;
                        }

                        if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                        {
                            if (!isNormalDirection.HasValue || eDirection == entrust.EntrustBS)
                            {
                                GTEntrustInfo gTEntrustInfo = null;
                                if (EntrustManager.TryGetValue(entrust.GetEntrustKey(), out gTEntrustInfo))
                                {
                                    gTEntrustInfo.isWithdrawed = true;
                                }

                                // This request takes ContractCode from container.OrderCode, while
                                // WithdrawFuture takes it from the stored order.
                                var response = SELLAFENContext.EntrustData.FutureWithdraw(new FutureWithdrawRequset
                                {
                                    EntrustNo = entrustInfo.EntrustNo,
                                    ContractCode = container.OrderCode,
                                    OrderRef = entrustInfo.OrderRef,
                                    FrontId = entrustInfo.FrontId,
                                    Account = (container.Container as GridTrade).GetAccount(OptionGroupAccountType.FuturesGroup).AccountID,
                                    SessionId = entrustInfo.SessionId
                                }, new TriggerInfos(container.Container.GetAccount(OptionGroupAccountType.FuturesGroup)));
                            }
                        }
                    }
                }
            }
        }
    }
}
