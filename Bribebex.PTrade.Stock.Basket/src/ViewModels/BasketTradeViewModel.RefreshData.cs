/*
 * Keeps the basket trading view in step with settings changes, order replies, order failures and
 * quotes, and defines the commands the view binds to. Order replies reach
 * HandleBasketEntrustQryResponse, which links each order to its batch number, merges it into that
 * batch's order matrix and recomputes the component's open, dealt and waiting amounts and the
 * batch progress. Per-batch data lives in basketTradeInfoDic, keyed by batch number with -1 for
 * the basket not yet sent, and results are copied into matching entries of
 * BasketComponentDictionary. A buffer timer drives RefreshTimer_Elapsed, which stops the timer
 * while it works, refreshes positions and estimates for the selected batch, filters the component
 * lists and posts a view refresh to the UI thread before restarting the timer. An empty TradeNoKey
 * selects the unsent basket throughout.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子交易ViewModel
    /// </summary>
    public partial class BasketTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// Applies a changed default setting only while no saved batch is selected (TradeNoKey is
        /// empty), so a restored batch keeps its own parameters; each ConfigName check is
        /// independent, and a name matching none of them changes nothing.
        /// </summary>
        private void MessageBus_OnConfigChanged(ConfigChangedMessage obj)
        {
            if (obj.ConfigName == "EntrustPriceType" && TradeNoInfo.TradeNoKey == "")
            {
                //设置默认篮子委托价格类型
                EntrustPriceType = SettingService.Read<string>("EntrustPriceType");
            }
            if (obj.ConfigName == "AboutSwitch" && TradeNoInfo.TradeNoKey == "")
            {
                //设置默认是否启用超价
                OverPriceType = SettingService.Read<string>("AboutSwitch");
            }
            if (obj.ConfigName == "OverPriceValue" && TradeNoInfo.TradeNoKey == "")
            {
                //设置默认超价value
                OverPriceValue = SettingService.Read<double>("OverPriceValue");
            }

            if (obj.ConfigName == "ControlTypeWithMoney" && TradeNoInfo.TradeNoKey == "")
            {
                // If the stored entrust type already equals EntrustType, only the basket amount is
                // recomputed through SetBasketAmount; otherwise EntrustType takes the stored
                // value.
                if (EntrustType == SettingService.Read<string>("ControlTypeWithMoney"))
                {
                    SetBasketAmount();
                }
                else
                {
                    //设置默认篮子委托类型
                    EntrustType = SettingService.Read<string>("ControlTypeWithMoney");
                }
            }
            // The two amount settings apply only when EntrustType matches their mode string
            // ("控制委托金额" for the money value, "成份股足量" for the enough-amount value), so a change to
            // the other mode's value leaves BasketAmount alone.
            if (obj.ConfigName == "controlWithMoneyValue" && TradeNoInfo.TradeNoKey == "" && EntrustType == "控制委托金额")
            {
                BasketAmount = SettingService.Read<double>("controlWithMoneyValue");
            }

            if (obj.ConfigName == "controlWithEnoughAmount" && TradeNoInfo.TradeNoKey == "" && EntrustType == "成份股足量")
            {
                BasketAmount = SettingService.Read<double>("controlWithEnoughAmount");
            }
        }

        /// <summary>
        /// 设置默认篮子列表
        /// </summary>
        private void InitializeDefaultValues()
        {
            // Loading runs on a thread-pool task, so this method returns before the entrust task
            // infos are loaded.
            Task.Factory.StartNew(LoadEntrustTaskInfos);
        }

        /// <summary>
        /// basketEntrustinfoDic maps the request id used when sending to the batch entrust info,
        /// and basketbatchEntrustinfoDic maps an order key (entrust number, exchange type, entrust
        /// type) to its batch number. The first reply whose request id is known binds its order key
        /// to the batch; any later reply with a bound key then updates the matrix and the component
        /// amounts. Replies with unbound keys only make sure the timer runs.
        /// </summary>
        private void HandleBasketEntrustQryResponse(EntrustQryResponse response)
        {
            //当前委托对应的key
            BasketEntrustKey entrustKey = new BasketEntrustKey(response.EntrustNo, response.ExchangeType, response.EntrustType);

            //如果当前请求编号对应的批次号信息存在，且委托关系没有存储，就建立委托关系
            BasketBatchEntrustInfo basketBatchEntrustInfo;
            if (basketEntrustinfoDic.TryGetValue(response.RequestId, out basketBatchEntrustInfo) &&
                !basketbatchEntrustinfoDic.ContainsKey(entrustKey))
            {
                // With the ContainsKey check before TryAdd, an order key keeps the batch number it
                // was first bound to.
                basketbatchEntrustinfoDic.TryAdd(entrustKey, basketBatchEntrustInfo.TradeNo);
            }
            //如果委托关系存在，就更新委托信息
            int tradeNo;
            // The matrix is updated before the hold info because UpdateBasketHoldInfo reads every
            // order's amounts back from that matrix.
            if (basketbatchEntrustinfoDic.TryGetValue(entrustKey, out tradeNo))
            {
                //更新委托矩阵里的委托信息
                UpdateEntrustInfoToMatrix(tradeNo, response);

                //更新篮子持仓数据
                UpdateBasketHoldInfo(tradeNo, response);

                autoData = true;
            }

            //开启定时器
            if (!bufferTimer.Enabled)
            {
                // The timer is started even when the reply matched no batch, so the next
                // RefreshTimer_Elapsed run picks up whatever state was written here.
                bufferTimer.Start();
            }
        }

        /// <summary>
        /// 更新篮子委托详细矩阵里的委托信息
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="response"></param>
        private void UpdateEntrustInfoToMatrix(int tradeNo, EntrustQryResponse response)
        {
            // A trade number with no run in basketTradeInfoDic leaves the matrix unchanged.
            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out basketTradeInfo))
            {
                UpdateEntrustDictionaryInfo(basketTradeInfo.EntrustNoDictionary, response);
            }
        }

        /// <summary>
        /// 更新篮子持仓信息
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="response"></param>
        private void UpdateBasketHoldInfo(int tradeNo, EntrustQryResponse response)
        {
            // Recomputes the component from all of its orders in the matrix rather than adding the
            // reply's change, so a repeated reply gives the same totals. A batch missing from
            // basketTradeInfoDic, or a stock missing from the batch, changes nothing.
            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out basketTradeInfo))
            {
                var basketComponentDictionary = basketTradeInfo.BasketComponentDictionary;
                var processInfo = basketTradeInfo.BasketProcessInfo;
                var basketEntrustInfo = basketTradeInfo.EntrustNoDictionary;

                ComponentCodeKey key = new ComponentCodeKey(response.StockCode, response.ExchangeType);
                BasketComponentInfo basketComponentInfo;
                if (basketComponentDictionary.TryGetValue(key, out basketComponentInfo))
                {
                    // A reply whose entrust type differs from the component's basket entrust type
                    // is ignored, so orders of another kind on the same stock and exchange do not
                    // count toward this component.
                    if (basketComponentInfo.BasketEntrustType.EntrustType != response.EntrustType) return;

                    //成份股的委托流水更新(主要用于撤单)
                    BasketEntrustKey entrustKey = new BasketEntrustKey(response.EntrustNo, response.ExchangeType,
                    response.EntrustType);
                    // ComponentEntrustNos holds each order key of the component once; the sums
                    // below walk this list.
                    if (!basketComponentInfo.ComponentEntrustNos.Contains(entrustKey))
                    {
                        basketComponentInfo.ComponentEntrustNos.Add(entrustKey);
                    }

                    // LastEntrustNo is taken from the first reply to the component's latest
                    // request and is not overwritten while it stays non-empty; it marks which
                    // order's open amount counts below.
                    if (basketComponentInfo.LastRequestId == response.RequestId &&
                        String.IsNullOrEmpty(basketComponentInfo.LastEntrustNo))
                    {
                        basketComponentInfo.LastEntrustNo = response.EntrustNo;
                    }

                    //剩余委托数
                    int entrustAmount = basketComponentInfo.EntrustAmount;

                    //成交数量
                    int dealAmount = 0;
                    // Example: orders A and B with BusinessAmount 300 and 200, B being
                    // LastEntrustNo; dealAmount becomes 500 and entrustAmount comes from B alone
                    // (WithdrawAmount when its status is not '9', else its EntrustAmount). Keys
                    // not yet in the matrix add nothing, and with no match for LastEntrustNo
                    // entrustAmount keeps the component's previous EntrustAmount.
                    for (int i = 0; i < basketComponentInfo.ComponentEntrustNos.Count; i++)
                    {
                        BasketEntrustKey componentEntrustNo = basketComponentInfo.ComponentEntrustNos[i];
                        // Each matrix read takes lockBasketEntrustInfoQueue, once per order key.
                        lock (lockBasketEntrustInfoQueue)
                        {
                            EntrustQryResponse tradeEntrustInfo;
                            if (basketEntrustInfo.TryGetValue(componentEntrustNo, out tradeEntrustInfo))
                            {
                                //正在委托的股票需要剩余委托和剩余委托比例
                                if (tradeEntrustInfo.EntrustNo == basketComponentInfo.LastEntrustNo)
                                {
                                    entrustAmount = (tradeEntrustInfo.EntrustStatus != '9')
                            ? tradeEntrustInfo.WithdrawAmount
                            : tradeEntrustInfo.EntrustAmount;
                                }
                                dealAmount += tradeEntrustInfo.BusinessAmount;
                            }
                        }
                    }

                    // The three amounts are written together under lockBasketEntrustQueue, the
                    // same lock HandleComponentEntrustResponse takes when it resets them, so the
                    // two writers do not interleave.
                    lock (lockBasketEntrustQueue)
                    {
                        basketComponentInfo.EntrustAmount = entrustAmount;
                        basketComponentInfo.DealAmount = dealAmount;
                        // Example: CalculateEntrustAmount 1000, entrustAmount 200, dealAmount 500
                        // and OddLotAmount 0 give WaitAmount 300.
                        basketComponentInfo.WaitAmount = (basketComponentInfo.CalculateEntrustAmount - entrustAmount - dealAmount - basketComponentInfo.OddLotAmount);
                    }
                    // The cast makes the division floating-point: 500 dealt of 1000 gives 0.5 and
                    // 333 of 1000 gives 0.333, where integer division would give 0.
                    var complete = dealAmount / (double)basketComponentInfo.CalculateEntrustAmount;
                    basketComponentInfo.Complete = Math.Round(complete, 3);
                    basketComponentInfo.IsComplete = IsComponentTradeComplete(basketComponentInfo);

                    //更新进度条完成度
                    processInfo.CompleteCount = basketComponentDictionary.Values.Count(t => t.Status == "完成");
                    // Progress counts components whose Status is "完成"; EndTime is restamped on
                    // every handled reply while CompleteCount equals EntrustCount.
                    if (processInfo.CompleteCount == processInfo.EntrustCount)
                    {
                        processInfo.EndTime = DateTime.Now.ToString("HH:mm:ss");
                    }
                }
            }
        }

        /// <summary>
        /// 更新批量委托信息
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="response"></param>
        private void UpdateEntrustDictionaryInfo(Dictionary<BasketEntrustKey, EntrustQryResponse> dictionary,
            EntrustQryResponse response)
        {
            // The key is built from the same three fields as in HandleBasketEntrustQryResponse, so
            // matrix entries line up with the batch bindings.
            BasketEntrustKey entrustKey = new BasketEntrustKey(response.EntrustNo, response.ExchangeType, response.EntrustType);
            EntrustQryResponse entrustQryResponse;
            // A known order is updated field by field in the stored object rather than replaced,
            // so holders of that object see the new values, and an entry whose status is '8' stays
            // as it is. An unknown key stores the response object itself.
            if (dictionary.TryGetValue(entrustKey, out entrustQryResponse))
            {
                //如果委托流水存在，且委托状态不是已撤，就更新委托流水
                if (entrustQryResponse.EntrustStatus != '8')
                {
                    entrustQryResponse.RequestId = response.RequestId;
                    entrustQryResponse.BatchNo = response.BatchNo;
                    entrustQryResponse.ExchangeType = response.ExchangeType;
                    entrustQryResponse.EntrustPrice = response.EntrustPrice;
                    entrustQryResponse.EntrustAmount = response.EntrustAmount;
                    entrustQryResponse.BusinessAmount = response.BusinessAmount;
                    entrustQryResponse.BusinessBalance = response.BusinessBalance;
                    entrustQryResponse.BusinessPrice = response.BusinessPrice;
                    entrustQryResponse.ReportNo = response.ReportNo;
                    entrustQryResponse.ReportTime = response.ReportTime;
                    entrustQryResponse.EntrustStatus = response.EntrustStatus;
                    entrustQryResponse.EntrustTime = response.EntrustTime;
                    entrustQryResponse.EntrustProp = response.EntrustProp;
                    entrustQryResponse.EntrustType = response.EntrustType;
                    entrustQryResponse.CancelInfo = response.CancelInfo;
                    entrustQryResponse.WithdrawAmount = response.WithdrawAmount;
                    entrustQryResponse.EntrustingAmount = response.EntrustingAmount;
                    entrustQryResponse.OrderId = response.OrderId;
                    entrustQryResponse.OrigOrderId = response.OrigOrderId;
                    entrustQryResponse.FrozenBalance = response.FrozenBalance;
                    entrustQryResponse.CostPrice = response.CostPrice;
                    entrustQryResponse.WithdrawNumber = response.WithdrawNumber;
                    entrustQryResponse.CancelInfo = response.CancelInfo;
                }
            }
            else
            {
                //不存在就增加委托流水
                dictionary.Add(entrustKey, response);
            }
        }

        /// <summary>
        /// Handles a rejected component order; it acts only when the order belongs to the batch
        /// currently selected (TradeNoKey equals the batch number as text) and that batch exists in
        /// basketTradeInfoDic, otherwise nothing changes.
        /// </summary>
        private void HandleComponentEntrustResponse(int requestId, string error, int entrustCount, int batchNo)
        {
            BasketBatchEntrustInfo basketBatchEntrustInfo;
            // Failures are looked up by request id, the key the order was registered under before
            // sending, as order replies are.
            if (basketEntrustinfoDic.TryGetValue(requestId, out basketBatchEntrustInfo))
            {
                if (TradeNoInfo.TradeNoKey == basketBatchEntrustInfo.TradeNo.ToString())
                {
                    BasketTradeInfo basketTradeInfo;
                    if (basketTradeInfoDic.TryGetValue(basketBatchEntrustInfo.TradeNo, out basketTradeInfo))
                    {
                        IsProcessError = true;
                        string processError =
                            string.Format("委托失败：{0}，委托数量：{1}，原因：{2}",
                                basketBatchEntrustInfo.EntrustRequestInfo.StockCode,
                                basketBatchEntrustInfo.EntrustRequestInfo.EntrustAmount, error);
                        // The message, built from the stock code, the requested amount and the
                        // error text, is appended under lockBasketQueue together with the HasError
                        // flag that UpdateBasketInfo later copies into IsProcessError.
                        lock (lockBasketQueue)
                        {
                            basketTradeInfo.BasketProcessInfo.HasError = true;
                            basketTradeInfo.BasketProcessInfo.ProcessErrorInfos.Add(processError);
                        }

                        //清算的股票委托失败不需要再再委托清算
                        if (!error.Contains("清算"))
                        {
                            //设置委托数量
                            ComponentCodeKey code =
                                new ComponentCodeKey(basketBatchEntrustInfo.EntrustRequestInfo.StockCode,
                                    basketBatchEntrustInfo.EntrustRequestInfo.ExchangeType);
                            // Only the failed stock's component is reset; an error whose text
                            // contains "清算" skips this block and the timer start after it.
                            BasketComponentInfo componentInfo;
                            if (basketTradeInfo.BasketComponentDictionary.TryGetValue(code, out componentInfo))
                            {
                                lock (lockBasketEntrustQueue)
                                {
                                    // The requested amount is put back as the open amount and
                                    // taken from the calculated total, with DealAmount not
                                    // subtracted; e.g. CalculateEntrustAmount 1000, request 400
                                    // and OddLotAmount 0 give WaitAmount 600.
                                    componentInfo.EntrustAmount = basketBatchEntrustInfo.EntrustRequestInfo.EntrustAmount;
                                    componentInfo.WaitAmount = (componentInfo.CalculateEntrustAmount - basketBatchEntrustInfo.EntrustRequestInfo.EntrustAmount -
                                                                componentInfo.OddLotAmount);
                                }
                            }

                            if (!bufferTimer.Enabled)
                            {
                                bufferTimer.Start();
                            }
                        }

                        // autoData is set for every failure of the selected batch, including those
                        // containing "清算".
                        autoData = true;
                    }
                }
            }
        }

        private void StartRefreshDataTask()
        {
            // Runs one refresh at once on a thread-pool task; RefreshTimer_Elapsed does not read
            // its event args, and this run stops and restarts bufferTimer like a tick does.
            Task.Factory.StartNew(() => RefreshTimer_Elapsed(this, null));
        }

        /// <summary>
        /// 根据行情信息更新篮子组件信息
        /// </summary>
        /// <param name="b"></param>
        private void UpdateBasketComponentByQuote(QuoteSnapshot b)
        {
            // Quotes are ignored until a batch selection exists; an empty TradeNoKey maps to -1,
            // the key of the unsent basket, and any other key must parse as an integer or
            // int.Parse throws.
            if (TradeNoInfo == null) return;
            int tradeNoKey;
            if (TradeNoInfo.TradeNoKey == "")
            {
                tradeNoKey = -1;
            }
            else
            {
                tradeNoKey = int.Parse(TradeNoInfo.TradeNoKey);
            }

            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNoKey, out basketTradeInfo))
            {
                var basketComponentDictionary = basketTradeInfo.BasketComponentDictionary;
                // The quote's market code is turned into an exchange type so the key matches
                // components stored by stock code and exchange type.
                ComponentCodeKey key = new ComponentCodeKey(b.ProdCode,
                    MarketExchangeTypeHelper.MarketCodeToExchangeType(b.MarketCode));
                BasketComponentInfo basketComponentInfo;
                if (basketComponentDictionary.TryGetValue(key, out basketComponentInfo))
                {
                    // A component whose Status is "完成" takes no more quotes, so its snapshot,
                    // status and price stay as they were at completion.
                    if (basketComponentInfo.Status == "完成") return;

                    basketComponentInfo.Snapshot = b;
                    //更新委托状态
                    basketComponentInfo.Status = MarketStatus(b);
                    basketComponentInfo.TradeStatus = (b == null) ? "Close" : b.TradeStatus.ToString();
                    basketComponentInfo.ChangePct = (double)b.ChangePct;
                    // ExceedPrice is given the component after its snapshot, status and change
                    // have been set from this quote.
                    basketComponentInfo.EntrustPrice = ExceedPrice(basketComponentInfo);

                    BasketComponentInfo info;
                    // The quote fields are copied to the matching entry of
                    // BasketComponentDictionary, a separate dictionary from the batch's own; a
                    // stock missing there is updated only in the batch.
                    if (BasketComponentDictionary.TryGetValue(key, out info))
                    {
                        info.Snapshot = basketComponentInfo.Snapshot;
                        info.Status = basketComponentInfo.Status;
                        info.TradeStatus = basketComponentInfo.TradeStatus;
                        info.ChangePct = basketComponentInfo.ChangePct;
                        info.EntrustPrice = basketComponentInfo.EntrustPrice;
                    }
                }
            }
        }

        /// <summary>
        /// 定时刷新篮子数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped first so no tick starts another run while this one works; the
            // finally block restarts it, so after a logged exception the refresh still resumes on
            // the next tick.
            bufferTimer.Stop();
            try
            {
                // RefreshBasketProcessInfos runs for any selection; then an empty TradeNoKey
                // refreshes the unsent basket and any other key refreshes the restored batch.
                if (TradeNoInfo != null)
                {
                    //获取委托数据
                    RefreshBasketProcessInfos(IsProcessUnFinished);

                    if (TradeNoInfo.TradeNoKey == "")
                    {
                        //获取实时持仓数据
                        RefreshRealBasketDetailInfo();
                    }
                    else
                    {
                        //更新篮子进程状态
                        UpdateBasketInfo();
                    }

                    //设置提醒的信号状态
                    SetRemindSignal(false);
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }
            finally
            {
                if (!bufferTimer.Enabled)
                {
                    bufferTimer.Start();
                }
            }
        }

        /// <summary>
        /// 刷新新计算批次的篮子明细
        /// </summary>
        private void RefreshRealBasketDetailInfo()
        {
            // Works on the unsent basket (key -1) and does nothing when it is absent: for each
            // component not "完成" it refreshes hold and enable amounts from InitSecuUserPosition,
            // limits sell amounts, copies amounts to BasketComponentDictionary and sums the
            // estimated buy and sell money.
            double buyBalance = 0;
            double sellBalance = 0;
            List<ComponentCodeKey> completeKeys = new List<ComponentCodeKey>();
            List<ComponentCodeKey> firstGroupKeys = new List<ComponentCodeKey>();
            List<ComponentCodeKey> secondGroupKeys = new List<ComponentCodeKey>();
            Dictionary<ComponentCodeKey, PositionQryResponse> positions = InitSecuUserPosition();
            Dictionary<ComponentCodeKey, PositionQryResponse> otherPositions = null;

            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(-1, out basketTradeInfo))
            {
                var basketComponentDictionary = basketTradeInfo.BasketComponentDictionary;
                // The keys are copied with ToArray, so the loop walks a fixed key list and reads
                // each entry by indexer.
                foreach (ComponentCodeKey key in basketComponentDictionary.Keys.ToArray())
                {
                    BasketComponentInfo componentInfo = basketComponentDictionary[key];
                    if (componentInfo.Status == "完成")
                    {
                        completeKeys.Add(key);
                    }
                    if (componentInfo.Status == "")
                    {
                        firstGroupKeys.Add(key);
                    }
                    if (componentInfo.Status == "")
                    {
                        secondGroupKeys.Add(key);
                    }

                    if (componentInfo.Status != "完成")
                    {
                        //更新持仓数量和可用数量
                        ComponentPositionAmountInfo positionAmountInfo = GetPositionInfo(componentInfo, positions, otherPositions);
                        // Positions are looked up with otherPositions as null, here as in
                        // UpdateBasketInfo.
                        componentInfo.HoldAmount = positionAmountInfo.HoldAmount;
                        componentInfo.EnableAmount = positionAmountInfo.EnableAmount;

                        if (componentInfo.Status == "")
                        {
                            //卖出数量不能超过可用数量
                            if ("".Contains(componentInfo.BasketEntrustType.EntrustType.ToString()) &&
                                componentInfo.BasketEntrustType.EntrustBS == '2')
                            {
                                // The sell amount is capped at the enable amount and then passed
                                // through ConvertEntrustAmount with SecuUser.NodeType; e.g.
                                // EntrustAmount 1500 with EnableAmount 1000 gives 1000 before
                                // conversion.
                                int amount = componentInfo.EntrustAmount > componentInfo.EnableAmount
                                    ? componentInfo.EnableAmount
                                    : componentInfo.EntrustAmount;
                                componentInfo.EntrustAmount = ConvertEntrustAmount(amount, componentInfo, SecuUser.NodeType);
                            }
                        }

                        BasketComponentInfo info;
                        if (BasketComponentDictionary.TryGetValue(key, out info))
                        {
                            info.EntrustAmount = componentInfo.EntrustAmount;
                            info.HoldAmount = componentInfo.HoldAmount;
                            info.EnableAmount = componentInfo.EnableAmount;

                            //计算预计买入卖出金额
                            if (info.BasketEntrustType.EntrustBS == '1')
                            {
                                // EntrustBS '1' adds to the buy estimate and any other value to
                                // the sell estimate; e.g. 200 shares at 10.5 add 2100. Completed
                                // components and those missing from BasketComponentDictionary add
                                // nothing.
                                buyBalance += componentInfo.EntrustAmount * componentInfo.EntrustPrice;
                            }
                            else
                            {
                                sellBalance += componentInfo.EntrustAmount * componentInfo.EntrustPrice;
                            }
                        }
                    }
                }

                // Both estimates are replaced by this pass's sums, so a basket with no counted
                // components shows 0.
                EstimateBuyBalance = buyBalance;
                EstimateSellBalance = sellBalance;
                // Completed keys go in the third argument with an empty list second;
                // UpdateBasketInfo passes them the other way round.
                FilterSearchUnfinished(basketComponentDictionary, new List<ComponentCodeKey>(), completeKeys, firstGroupKeys, secondGroupKeys);
                RefreshComponentViewAsync();
            }
        }

        /// <summary>
        /// 更新篮子进程数据
        /// </summary>
        private void UpdateBasketInfo()
        {
            // For a restored batch, completion is judged by the IsComplete flag set in
            // UpdateBasketHoldInfo, not by Status, the estimates come from the process info
            // instead of being summed, and positions are refreshed for every component, completed
            // ones included.
            int tradeNo = int.Parse(TradeNoInfo.TradeNoKey);
            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out basketTradeInfo))
            {
                BasketProcessInfo processInfo = basketTradeInfo.BasketProcessInfo;
                var basketComponentDictionary = basketTradeInfo.BasketComponentDictionary;

                ProcessStatus = processInfo.CompleteCount == processInfo.EntrustCount ? "" : "";
                EstimateBuyBalance = processInfo.BuyBalance;
                EstimateSellBalance = processInfo.SellBalance;

                Dictionary<ComponentCodeKey, PositionQryResponse> positions = InitSecuUserPosition();
                Dictionary<ComponentCodeKey, PositionQryResponse> otherPositions = null;
                List<ComponentCodeKey> completeKeys = new List<ComponentCodeKey>();
                List<ComponentCodeKey> firstGroupKeys = new List<ComponentCodeKey>();
                List<ComponentCodeKey> secondGroupKeys = new List<ComponentCodeKey>();

                foreach (KeyValuePair<ComponentCodeKey, BasketComponentInfo> pair in basketComponentDictionary)
                {
                    if (pair.Value.IsComplete)
                    {
                        completeKeys.Add(pair.Key);
                    }
                    if (pair.Value.Status == "")
                    {
                        firstGroupKeys.Add(pair.Key);
                    }
                    if (pair.Value.Status == "")
                    {
                        secondGroupKeys.Add(pair.Key);
                    }

                    //更新持仓数量和可用数量
                    ComponentPositionAmountInfo positionAmountInfo = GetPositionInfo(pair.Value, positions, otherPositions);
                    pair.Value.HoldAmount = positionAmountInfo.HoldAmount;
                    pair.Value.EnableAmount = positionAmountInfo.EnableAmount;

                    BasketComponentInfo info;
                    if (BasketComponentDictionary.TryGetValue(pair.Key, out info))
                    {
                        // Copies the amounts kept up by UpdateBasketHoldInfo and
                        // HandleComponentEntrustResponse, plus the fresh positions, into the
                        // matching entry of BasketComponentDictionary.
                        info.EntrustAmount = pair.Value.EntrustAmount;
                        info.WaitAmount = pair.Value.WaitAmount;
                        info.DealAmount = pair.Value.DealAmount;
                        info.OddLotAmount = pair.Value.OddLotAmount;
                        info.Complete = pair.Value.Complete;
                        info.IsComplete = pair.Value.IsComplete;
                        info.HoldAmount = pair.Value.HoldAmount;
                        info.EnableAmount = pair.Value.EnableAmount;
                    }
                }

                FilterSearchUnfinished(basketComponentDictionary, completeKeys, new List<ComponentCodeKey>(), firstGroupKeys, secondGroupKeys);
                RefreshComponentViewAsync();
                UpdateProcessInfo(tradeNo);
                // IsProcessError follows the batch's HasError flag, which
                // HandleComponentEntrustResponse sets on a failure.
                IsProcessError = processInfo.HasError;
            }
        }

        /// <summary>
        /// 在界面线程刷新成份股视图
        /// </summary>
        private void RefreshComponentViewAsync()
        {
            // RefreshComponentView is queued on the UI thread and this method returns without
            // waiting, so the timer can restart before the view refresh has run.
            Execute.OnUIThreadAsync(RefreshComponentView);
        }

        /// <summary>
        /// 显示错误进程
        /// </summary>
        public DelegateCommand ShowProcessErrorCommand
        {
            // Each get builds a new DelegateCommand around the handler, as every command property
            // below does; no instance is kept.
            get
            {
                return new DelegateCommand(ShowProcessErrorInfos);
            }
        }

        /// <summary>
        /// 委托行双击命令
        /// </summary>
        public DelegateCommand RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand(OnProcessedInfoSelectChanged);
            }
        }

        /// <summary>
        /// 全选进程
        /// </summary>
        public DelegateCommand<bool> IsSelectedProcessCommand
        {
            get
            {
                return new DelegateCommand<bool>(OnProcessInfoCheckStatusChanged);
            }
        }

        /// <summary>
        /// 删除选中进程
        /// </summary>
        public DelegateCommand ProcessDeleteCommand
        {
            get
            {
                return new DelegateCommand(DeleteTradeNo);
            }
        }

        /// <summary>
        /// 控制序列信息
        /// </summary>
        public DelegateCommand ProcessRefreshCommand
        {
            get
            {
                return new DelegateCommand(RefreshProcess);
            }
        }

        /// <summary>
        /// 篮子设置事件
        /// </summary>
        public DelegateCommand BasketSettingCommand
        {
            get
            {
                return new DelegateCommand(Setting);
            }
        }

        /// <summary>
        /// 下单参数设置命令
        /// </summary>
        public DelegateCommand ParamSettingCommand
        {
            get
            {
                return new DelegateCommand(OpenComponentSetting);
            }
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        public DelegateCommand WithdrawCommand
        {
            get
            {
                return new DelegateCommand(CancelAll);
            }
        }

        /// <summary>
        /// 批量加委
        /// </summary>
        public DelegateCommand AddEntrustCommand
        {
            get
            {
                return new DelegateCommand(BatchAddEntrust);
            }
        }

        /// <summary>
        /// 一键撤加
        /// </summary>
        public DelegateCommand AutoWithdrawAndAddCommand
        {
            get
            {
                return new DelegateCommand(AutoWithdrawAndResend);
            }
        }

        /// <summary>
        /// 股票是否勾选合并
        /// </summary>
        public DelegateCommand<bool> IsComponentCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(OnTradeInfoGridSelectCellValueChange);
            }
        }

        /// <summary>
        /// 股票委托方式选择（可否合并）更改事件
        /// </summary>
        public DelegateCommand ComponentEntrustPriceTypeChangedCommand
        {
            get
            {
                return new DelegateCommand(OnTradeInfoGridSelectedPriceChanged);
            }
        }

        /// <summary>
        /// 股票委托类型选择（可否合并）更改事件
        /// </summary>
        public DelegateCommand ComponentEntrustPriceChangedCommand
        {
            get
            {
                return new DelegateCommand(OnTradeInfoGridSelectedEntrustPriceChanged);
            }
        }

        /// <summary>
        /// 恢复批次下拉框选择事件
        /// </summary>
        public DelegateCommand TradeNoSelectionChanged
        {
            get
            {
                return new DelegateCommand(OnTradeNoInfoSelectChanged);
            }
        }

        /// <summary>
        /// 批次下拉框开启事件
        /// </summary>
        public DelegateCommand TradeNoDropDownOpened
        {
            get
            {
                // Opening the batch drop-down runs UpdateRatio.
                return new DelegateCommand(UpdateRatio);
            }
        }

        /// <summary>
        /// 委托bs类型更改事件
        /// </summary>
        public DelegateCommand EntrustBsTypeSelectionChanged
        {
            get
            {
                return new DelegateCommand(OnEntrustBsTypeSelectionChanged);
            }
        }

        /// <summary>
        /// 超价类型更改事件
        /// </summary>
        public DelegateCommand OverPriceSelectionChanged
        {
            get
            {
                // Changing the over-price type recalculates the shown price through
                // CalculateShowPrice.
                return new DelegateCommand(CalculateShowPrice);
            }
        }

        /// <summary>
        /// 超价value焦点丢失事件
        /// </summary>
        public DelegateCommand OverPriceValueLostFocus
        {
            get
            {
                return new DelegateCommand(CheckOverPriceValue);
            }
        }

        /// <summary>
        /// 篮子选中更改事件
        /// </summary>
        public DelegateCommand BasketSelectionChanged
        {
            get
            {
                return new DelegateCommand(OnBasketSelectionChanged);
            }
        }

        /// <summary>
        /// 篮子委托类型更改事件
        /// </summary>
        public DelegateCommand EntrustTypeSelectionChanged
        {
            get
            {
                // Changing the entrust type in the view calls the same SetBasketAmount that the
                // ControlTypeWithMoney setting change can call.
                return new DelegateCommand(SetBasketAmount);
            }
        }

        /// <summary>
        /// 点击篮子委托
        /// </summary>
        public DelegateCommand EntrustCommand
        {
            get
            {
                return new DelegateCommand(EntrustAll);
            }
        }

        /// <summary>
        /// 状态更改事件
        /// </summary>
        public DelegateCommand<string> EntrustStatusChanged
        {
            get
            {
                // The string parameter supplied by the binding is passed on to
                // OnEntrustStatusChanged.
                return new DelegateCommand<string>(OnEntrustStatusChanged);
            }
        }
    }
}
