// Left out: members of another version of ETFTrendViewModel (named in the README's Left out list).
// Nothing of this version calls them, and each stands on names, constants or API calls that no piece of
// this version holds (`AlgorithmContext`, `ApplicationConst`, `DistrictValue`, `ETFComponentInfo` fields of
// another model, `ISecuApi.ETFCodeQryAsync`, obfuscated members, …). The members this version's commands
// run are named in ETFTrendViewModel.Added.cs.
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;

    public partial class ETFTrendViewModel
    {
        // From an emptied piece of ETFTrendViewModel: UpdateComponentProgress.
        /// <summary>
        /// Recomputes one basket component's quantities from every order report seen for that stock
        /// in the run, then advances the run's status; reports for stocks outside the run's
        /// component set are ignored.
        /// </summary>
        private void UpdateComponentProgress(int processId, EntrustQryResponse response)
        {
            Dictionary<string, ETFComponentInfo> components = new Dictionary<string, ETFComponentInfo>();
            List<EntrustQryResponse> entrusts = new List<EntrustQryResponse>();
            ETFProcessInfo process = new ETFProcessInfo();

            lock (keySyncAdd)
            {
                components = ETFTrendViewModels[processId].ComponentDictionary;
            }
            // An unknown stock code returns before the report is merged, so it never enters the
            // run's order list.
            if (!components.ContainsKey(response.StockCode))
            {
                return;
            }

            lock (keySync)
            {
                entrusts = ETFTrendViewModels[processId].EntrustInfos;
            }
            // The merge runs outside any lock, while the filter below takes the order-list lock,
            // so the merge must tolerate concurrent readers of the same list.
            MergeEntrustInfo(entrusts, response);

            List<EntrustQryResponse> stockEntrusts = new List<EntrustQryResponse>();
            lock (keySync)
            {
                stockEntrusts = entrusts.Where(x => IsSameEntrustStock(x, response)).ToList();
            }

            int completeCount = 0;
            lock (keySyncAdd)
            {
                ETFComponentInfo component = components[response.StockCode];
                // Net entrusted equals counted orders minus withdrawn quantity. For example,
                // orders of 500 and 300 with 100 withdrawn give 700.
                int entrusted = stockEntrusts.Where(x => IsCountedEntrust(x)).Sum(x => GetEntrustAmount(x)) - stockEntrusts.Sum(x => GetWithdrawAmount(x));
                // EntrustAmount holds the quantity still left to place. With a calculated 1000 and
                // 700 entrusted, it is 300.
                component.EntrustAmount = component.CalculateEntrustAmount - entrusted;
                component.DealAmount = stockEntrusts.Sum(x => GetDealAmount(x));
                // The pending quantity is whatever was placed but not yet filled. With 1000
                // calculated, 300 unplaced and 500 filled, 200 are pending.
                component.WaitAmount = component.CalculateEntrustAmount - component.EntrustAmount - component.DealAmount;
                // If CalculateEntrustAmount is zero, this double division yields NaN or infinity
                // and does not throw.
                component.Schedule = (double)component.DealAmount / (double)component.CalculateEntrustAmount;
                // The count covers every component, not only the one just updated, so the
                // comparison with EntrustCount below sees the whole basket.
                completeCount = components.Values.Count(x => IsComponentComplete(x));
            }

            lock (keySync1)
            {
                process = ETFTrendViewModels[processId].ETFProcessInfo;
            }

            // Each branch matches one status and trade-type pair; when no pair matches, only
            // ProcessStatus is refreshed.
            if (process.Status == EncodedStrings.Get(49618) && process.TradeType == EncodedStrings.Get(54442))
            {
                process.CompleteCount = completeCount;
                // The exact-equality check means the status changes only on the report that brings
                // the complete count up to EntrustCount.
                if (completeCount == process.EntrustCount)
                {
                    process.Status = EncodedStrings.Get(49722);
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49772) && process.TradeType == EncodedStrings.Get(54464))
            {
                process.CompleteCount = completeCount;
                if (completeCount == process.EntrustCount)
                {
                    process.Status = EncodedStrings.Get(49806);
                    process.EndTime = DateTime.Now.ToString(EncodedStrings.Get(43876));
                }
                lock (keySync)
                {
                    process.SellBalance = entrusts.Where(x => IsSellEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49618) && process.TradeType == EncodedStrings.Get(54558))
            {
                process.CompleteCount = completeCount;
                if (completeCount == process.EntrustCount)
                {
                    process.Status = EncodedStrings.Get(49722);
                    // Automatic withdrawal is stopped and its flag cleared before the next step
                    // runs, so the chained step starts without the timer active.
                    autoTradeTimer.Stop();
                    isAutoWithdrawing = false;
                    // The next step is chained only while the button still shows the running
                    // label.
                    if (BuyBasketAndPurchaseButtonContent == EncodedStrings.Get(54636))
                    {
                        RunProcessStep(processId.ToString(), EncodedStrings.Get(54558), false);
                    }
                }
                else if (BuyBasketAndPurchaseButtonContent == EncodedStrings.Get(54636) && process.Status == EncodedStrings.Get(49618) && !isAutoWithdrawing)
                {
                    // The counter and flag are reset before Start so the first tick sees a fresh
                    // cycle.
                    autoWithdrawTickCount = 0;
                    isWithdrawTurn = true;
                    isAutoWithdrawing = true;
                    autoTradeTimer.Start();
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49618) && process.TradeType == EncodedStrings.Get(49694))
            {
                process.CompleteCount = completeCount;
                if (completeCount == process.EntrustCount)
                {
                    process.Status = EncodedStrings.Get(49722);
                    autoTradeTimer.Stop();
                    isAutoWithdrawing = false;
                    if (AutoPurchaseButtonContent == EncodedStrings.Get(54636))
                    {
                        RunProcessStep(processId.ToString(), EncodedStrings.Get(49694), false);
                    }
                }
                else if (AutoPurchaseButtonContent == EncodedStrings.Get(54636) && process.Status == EncodedStrings.Get(49618) && !isAutoWithdrawing)
                {
                    autoWithdrawTickCount = 0;
                    isWithdrawTurn = true;
                    isAutoWithdrawing = true;
                    autoTradeTimer.Start();
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49772) && process.TradeType == EncodedStrings.Get(49782))
            {
                process.CompleteCount = completeCount;
                if (completeCount == process.EntrustCount)
                {
                    process.Status = EncodedStrings.Get(49806);
                    process.EndTime = DateTime.Now.ToString(EncodedStrings.Get(43876));
                    autoTradeTimer.Stop();
                    isAutoWithdrawing = false;
                    if (AutoRedeemButtonContent == EncodedStrings.Get(54636))
                    {
                        // When the redemption side finishes, the run ends here, so instead of
                        // chaining a further step the button label is switched.
                        AutoRedeemButtonContent = EncodedStrings.Get(54644);
                    }
                }
                else if (AutoRedeemButtonContent == EncodedStrings.Get(54636) && process.Status == EncodedStrings.Get(49772) && !isAutoWithdrawing)
                {
                    autoWithdrawTickCount = 0;
                    isWithdrawTurn = true;
                    isAutoWithdrawing = true;
                    autoTradeTimer.Start();
                }
                lock (keySync)
                {
                    process.SellBalance = entrusts.Where(x => IsSellEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            // The exposed status is published after every report, including ones that matched no
            // branch.
            ProcessStatus = process.Status;
        }

        // From an emptied piece of ETFTrendViewModel: UpdateETFProgress.
        /// <summary>
        /// This is the ETF-side counterpart of component progress. The run counts as complete only
        /// when the filled ETF quantity exactly equals the calculated quantity.
        /// </summary>
        private void UpdateETFProgress(int processId, EntrustQryResponse response)
        {
            // Reports whose stock code is not in the run's ETF set are dropped before merging.
            if (!etfCodeInfoDict.ContainsKey(response.StockCode))
            {
                return;
            }

            List<EntrustQryResponse> entrusts = new List<EntrustQryResponse>();
            ETFProcessInfo process = new ETFProcessInfo();
            ETFTradeInfo trade = new ETFTradeInfo();

            lock (keySync)
            {
                entrusts = ETFTrendViewModels[processId].EntrustInfos;
            }
            MergeEntrustInfo(entrusts, response);

            List<EntrustQryResponse> etfEntrusts = new List<EntrustQryResponse>();
            lock (keySync)
            {
                etfEntrusts = entrusts.Where(x => IsSameEntrustStock(x, response)).ToList();
            }

            // Quantities are recomputed under the process lock so status and trade figures are
            // read together. The order list itself is read here without its own lock.
            lock (keySync1)
            {
                process = ETFTrendViewModels[processId].ETFProcessInfo;
                trade = ETFTrendViewModels[processId].ETFTradeInfo;
                int entrusted = etfEntrusts.Where(x => IsCountedEntrust(x)).Sum(x => GetEntrustAmount(x)) - etfEntrusts.Sum(x => GetWithdrawAmount(x));
                int dealt = etfEntrusts.Sum(x => GetDealAmount(x));
                // This follows the same arithmetic as the component path. With 1000 calculated,
                // 600 net entrusted and 400 filled, the results are 400 unplaced and 200 pending.
                trade.ETFEntrustAmount = trade.ETFCalculateEntrustAmount - entrusted;
                trade.ETFDealAmount = dealt;
                trade.ETFWaitAmount = trade.ETFCalculateEntrustAmount - trade.ETFEntrustAmount - trade.ETFDealAmount;
            }

            if (process.Status == EncodedStrings.Get(49636) && process.TradeType == EncodedStrings.Get(54488))
            {
                // Because the check is exact equality, an overfill past the calculated amount
                // never marks the ETF leg complete.
                if (trade.ETFDealAmount == trade.ETFCalculateEntrustAmount)
                {
                    // The ETF leg is a single item, so the complete count becomes 1 rather than a
                    // basket count.
                    process.CompleteCount = 1;
                    process.Status = EncodedStrings.Get(49868);
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49838) && process.TradeType == EncodedStrings.Get(54504))
            {
                if (trade.ETFDealAmount == trade.ETFCalculateEntrustAmount)
                {
                    process.CompleteCount = 1;
                    process.Status = EncodedStrings.Get(49806);
                    process.EndTime = DateTime.Now.ToString(EncodedStrings.Get(43876));
                }
                lock (keySync)
                {
                    process.SellBalance = entrusts.Where(x => IsSellEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49636) && process.TradeType == EncodedStrings.Get(54602))
            {
                if (trade.ETFDealAmount == trade.ETFCalculateEntrustAmount)
                {
                    process.CompleteCount = 1;
                    process.Status = EncodedStrings.Get(49868);
                    // Completing the buy leg chains the redemption step only while the button
                    // still reads as running.
                    if (BuyETFAndRedeemButtonContent == EncodedStrings.Get(54636))
                    {
                        RunProcessStep(processId.ToString(), EncodedStrings.Get(54602), false);
                    }
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49838) && process.TradeType == EncodedStrings.Get(49694))
            {
                if (trade.ETFDealAmount == trade.ETFCalculateEntrustAmount)
                {
                    process.CompleteCount = 1;
                    process.Status = EncodedStrings.Get(49806);
                    process.EndTime = DateTime.Now.ToString(EncodedStrings.Get(43876));
                    // The purchase flow finishes on the sell leg, so the button label is switched
                    // and no further step is chained.
                    if (AutoPurchaseButtonContent == EncodedStrings.Get(54636))
                    {
                        AutoPurchaseButtonContent = EncodedStrings.Get(54656);
                    }
                }
                lock (keySync)
                {
                    process.SellBalance = entrusts.Where(x => IsSellEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            else if (process.Status == EncodedStrings.Get(49636) && process.TradeType == EncodedStrings.Get(49782))
            {
                if (trade.ETFDealAmount == trade.ETFCalculateEntrustAmount)
                {
                    process.CompleteCount = 1;
                    process.Status = EncodedStrings.Get(49868);
                    if (AutoRedeemButtonContent == EncodedStrings.Get(54636))
                    {
                        RunProcessStep(processId.ToString(), EncodedStrings.Get(49782), false);
                    }
                }
                lock (keySync)
                {
                    process.BuyBalance = entrusts.Where(x => IsBuyEntrust(x)).Sum(x => GetDealBalance(x));
                }
            }
            ProcessStatus = process.Status;
        }

        // From ETFTrendViewModel.Commands.cs: OnEntrustPush.
        /// <summary>
        /// 响应委托推送
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="response"></param>
        private void OnEntrustPush(int requestId, EntrustQryResponse response)
        {
            //获取ETF代码配置
            string ETFCode = ETFTrendViewModels[requestId].ETFProcessInfo.ETFCode;
            // Pushes for any code other than this ETF's fund code or stock code are dropped before
            // they touch the order list or the process state.
            ETFCodeQryResponse stock = this.etfCodeInfoDict[ETFCode];
            if (stock.FundCode != response.StockCode && stock.StockCode != response.StockCode)
            {
                return;
            }

            List<EntrustQryResponse> currentInfos = new List<EntrustQryResponse>();
            // The order list is updated under keySync for every matching push, whatever its
            // status, so the order view also shows partial fills and cancels.
            lock (keySync)
            {
                currentInfos = this.ETFTrendViewModels[requestId].EntrustInfos;
                UpdateEntrustInfos(currentInfos, response);
            }

            // Only a fully filled ETF purchase order moves the process forward. Every other push
            // stops here once the order list has been updated.
            if (response.EntrustStatus != CONST.EntrustStatus.DealCompleted || response.EntrustProp != CONST.EntrustProp.ETFPurchase)
            {
                return;
            }

            //更新成分股交易结束
            ETFProcessInfo processInfo = new ETFProcessInfo();
            lock (keySync1)
            {
                processInfo = this.ETFTrendViewModels[requestId].ETFProcessInfo;
                // CompleteCount works as a once-only flag. After the first completed purchase push
                // sets it to 1, later completed pushes for the same request return here, so the
                // status change and the profile save below never run twice.
                if (processInfo.CompleteCount == 1)
                {
                    return;
                }
            }

            // Each trade type sets CompleteCount and a final status under keySync1. The
            // redeem-style branches also clear IsPosition and reload available amounts, because
            // the component holdings have changed.
            if (processInfo.TradeType == CONST.ETFProcessTradeType.AutoPurchase)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoPurchaseCompleted;
                }
            }
            else if (processInfo.TradeType == CONST.ETFProcessTradeType.AutoRedeem)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoRedeemCompleted;
                    this.IsPosition = false;
                    this.GetETFEnableAmount(requestId.ToString());
                }
            }
            else if (processInfo.TradeType == CONST.ETFProcessTradeType.BuyBasketAndPurchase)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoPurchaseCompleted;
                    // The button is switched from Cancel to Close only when it still shows Cancel.
                    // A button already back at Operate is left as it is.
                    if (this.BuyBasketAndPurchaseButtonContent == CONST.ETFProcessStatus.Cancel)
                    {
                        this.BuyBasketAndPurchaseButtonContent = CONST.ETFProcessStatus.Close;
                    }
                }
            }
            else if (processInfo.TradeType == CONST.ETFProcessTradeType.BuyETFAndRedeem)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoRedeemCompleted;
                    if (this.BuyETFAndRedeemButtonContent == CONST.ETFProcessStatus.Cancel)
                    {
                        this.BuyETFAndRedeemButtonContent = CONST.ETFProcessStatus.Close;
                    }
                    this.IsPosition = false;
                    this.GetETFEnableAmount(requestId.ToString());
                }
            }
            else if (processInfo.TradeType == CONST.ETFProcessTradeType.SellBasket)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoPurchaseCompleted;
                    // A sell-basket process saves its profile only while the auto-purchase button
                    // shows Cancel.
                    if (this.AutoPurchaseButtonContent == CONST.ETFProcessStatus.Cancel)
                    {
                        //自动申购Profile
                        this.OnSaveProfileRequested(requestId.ToString(), CONST.ETFProcessTradeType.SellBasket, false);
                    }
                }
            }
            else if (processInfo.TradeType == CONST.ETFProcessTradeType.SellETF)
            {
                lock (keySync1)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = CONST.ETFProcessStatus.AutoRedeemCompleted;
                    // A sell-ETF process reloads amounts and positions and saves its profile only
                    // while the auto-redeem button shows Cancel. Otherwise only the status
                    // changes.
                    if (this.AutoRedeemButtonContent == CONST.ETFProcessStatus.Cancel)
                    {
                        this.IsPosition = false;
                        this.GetETFEnableAmount(requestId.ToString());
                        this.GetPosition(this.IsTradeUnFinished);
                        //自动赎回Profile
                        this.OnSaveProfileRequested(requestId.ToString(), CONST.ETFProcessTradeType.SellETF, false);
                    }
                }
            }
            // This runs for every trade type that matches no branch as well, so ProcessStatus then
            // gets whatever status the process already had.
            this.ProcessStatus = processInfo.Status;
        }

        // From ETFTrendViewModel.Commands.cs: OnErroRequestReceived.
        /// <summary>
        /// ETF进程失败时，修改便利店中成分股委托可买可卖
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorInfo"></param>
        /// <param name="type"></param>
        /// <param name="requestId"></param>
        private void OnErroRequestReceived(int errorCode, string errorInfo, int type, int requestId)
        {
            // The error handling runs on a worker thread so the push thread is not blocked. The
            // process can be removed in the meantime, which is why its presence is checked again
            // under keySync1 before each status change.
            Task.Run(() =>
            {
                ETFProcessInfo processInfo = null;
                lock (keySync1)
                {
                    if (!this.ETFTrendViewModels.ContainsKey(requestId))
                    {
                        return;
                    }
                    processInfo = this.ETFTrendViewModels[requestId].ETFProcessInfo;
                }
                if (processInfo == null)
                {
                    return;
                }
                lock (keySyncAdd)
                {
                    //处理错误委托或成交委托结束
                    foreach (ETFComponentInfo componentInfo in processInfo.CompleteComponentInfos)
                    {
                        // WithdrawNumber must hold an integer string, or int.Parse throws inside
                        // the task. Components marked NoNeed are never reset.
                        if (int.Parse(componentInfo.WithdrawNumber) == requestId && componentInfo.Status != CONST.ComponentEntrustStatus.NoNeed)
                        {
                            // All fill and price fields are cleared, so the component can be
                            // ordered again from its initial state.
                            componentInfo.Status = CONST.ComponentEntrustStatus.Initialization;
                            componentInfo.DealAmount = 0;
                            componentInfo.DealBalance = 0;
                            componentInfo.DealPrice = 0;
                            componentInfo.WaitAmount = 0;
                            componentInfo.EntrustPrice = 0;
                            componentInfo.OrderId = "";
                            componentInfo.CalculateEntrustAmount = 0;
                            processInfo.NotFinishedComponentInfos.Add(componentInfo);
                            processInfo.CompleteComponentInfos.Remove(componentInfo);
                            // The loop stops after moving one component, because the loop would
                            // throw if CompleteComponentInfos were changed while it is still being
                            // walked. Only the first matching component is reset per error.
                            break;
                        }
                    }
                }

                // errorInfo is compared with the error type constants, not with errorCode. Any
                // other text changes only the component lists and leaves the status alone.
                switch (errorInfo)
                {
                    case CONST.ETFErrorType.EnableAmount:
                        lock (keySync1)
                        {
                            if (this.ETFTrendViewModels.ContainsKey(requestId))
                            {
                                processInfo.Status = CONST.ETFProcessStatus.TickUpperLimit;
                            }
                        }
                        break;
                    case CONST.ETFErrorType.Price:
                        lock (keySync1)
                        {
                            if (this.ETFTrendViewModels.ContainsKey(requestId))
                            {
                                processInfo.Status = CONST.ETFErrorType.Price;
                            }
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        // From ETFTrendViewModel.Commands.cs: OnTradeNoRefreshRequested.
        /// <summary>
        /// 刷新交易批号信息
        /// </summary>
        private void OnTradeNoRefreshRequested()
        {
            // Without a selected trade number there is nothing to refresh. The refresh itself runs
            // off the calling thread.
            if (this.TradeNoInfo == null)
            {
                return;
            }
            Task.Run(() => this.RefreshTradeNoInfo());
        }

        // From ETFTrendViewModel.ClearProcesses.cs: SetETFActualPrice.
        /// <summary>
        /// 设置ETF实际价格
        /// </summary>
        /// <param name="priceLevel">价格层次</param>
        private void SetETFActualPrice(String priceLevel)
        {
            if (currentETFCodeInfo == null)
            {
                return;
            }
            QuoteSnapshot etfQuote = GetQuoteSnapshot(currentETFCodeInfo.FundCode, currentETFCodeInfo.ExchangeType);
            // With no quote for the ETF, its price falls back to 0.
            ETFPrice = etfQuote == null ? 0 : FwD9gd7KGY.GetHandicapInfo(etfQuote, priceLevel, 0).HandicapPrice;
        }

        // From ETFTrendViewModel.Parameters.cs: ClearPosition.
        /// <summary>
        ///清仓
        /// </summary>
        private void ClearPosition()
        {
            // While the one-key buy-and-redeem run is active, clearing is refused so the two flows
            // do not place competing orders.
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回进行中,无法清仓", "提示");
                return;
            }
            if (MessageBox.Confirm("确定清仓？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int eTFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[eTFNo].ETFProcessInfo.Status;
            // Clearing is allowed only after a completed redemption or a completed buy, when the
            // components are held and free to sell.
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许清仓", "提示");
                return;
            }
            // This check reads the displayed ComponentInfos, while the orders below use the
            // component dictionary of the chosen trade number, so both sources must agree.
            if (!this.ComponentInfos.Any(item => item.Available > 0))
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
            lock (this.keySyncAdd)
            {
                // Only components with Available above zero are passed on, so a basket with partly
                // sold stocks sends orders just for what remains.
                componentInfos = this.ETFTrendViewModels[eTFNo].ComponentDictionary.Values
                    .Where(item => item.Available > 0).ToList();
            }
            this.QcOriginalLiquidation(componentInfos);
            // After clearing, tradeNoTickCount is reset to 0 and etfTradeNoTimer is re-enabled; closing a
            // position leaves both unchanged.
            this.tradeNoTickCount = 0;
            this.etfTradeNoTimer.IsEnabled = true;
        }

        // From ETFTrendViewModel.Parameters.cs: ClosePosition.
        /// <summary>
        ///平仓
        /// </summary>
        private void ClosePosition()
        {
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回进行中,无法平仓", "提示");
                return;
            }
            if (MessageBox.Confirm("确定平仓？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int eTFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[eTFNo].ETFProcessInfo.Status;
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许平仓", "提示");
                return;
            }
            if (!this.ComponentInfos.Any(item => item.Available > 0))
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
            lock (this.keySyncAdd)
            {
                componentInfos = this.ETFTrendViewModels[eTFNo].ComponentDictionary.Values
                    .Where(item => item.Available > 0).ToList();
            }
            // QcOriginalLiquidation returns the number of orders it placed; that count is shown to
            // the user, e.g. 3 components with stock left gives "委托数量3".
            int iCount = this.QcOriginalLiquidation(componentInfos);
            MessageBox.Info("委托数量" + iCount.ToString(), "提示");
            return;
        }

        // From ETFTrendViewModel.Parameters.cs: OneKeyAddPosition.
        /// <summary>
        ///一键加仓
        /// </summary>
        private void OneKeyAddPosition()
        {
            if (this.currentETFCodeInfo == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定加仓？") != MessageBoxResult.Yes)
                return;
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在买入申购中，请先撤消买入申购", "提示");
                return;
            }
            // Unlike the sell-off path, adding a position needs a non-zero unit count; a negative
            // ETFUnit is not rejected here.
            if (this.ETFUnit == 0)
            {
                MessageBox.Error("请输入正确的套数", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "加仓", false);
        }

        // From ETFTrendViewModel.Parameters.cs: OneKeyBuyAndCreate.
        /// <summary>
        ///一键买入申购
        /// </summary>
        private void OneKeyBuyAndCreate()
        {
            // Every action that creates, redeems, adds to or sells off the basket returns here
            // first when currentETFCodeInfo is null, before any confirmation dialog is shown.
            if (this.currentETFCodeInfo == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            // The button caption doubles as the state flag: "买入\r\n申购" means idle and "撤消\r\n申购"
            // means a buy-and-create is pending, so the caption strings must match exactly,
            // including the \r\n.
            if (this.BuyETFAndRedeemButtonContent == "买入\r\n申购")
            {
                if (MessageBox.Confirm("确定申购？") != MessageBoxResult.Yes)
                    return;
                // "新建序号" and "合并序号" are placeholder keys, not numbers; every branch that reaches
                // int.Parse must exclude them first or parsing throws.
                if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                {
                    if (this.ETFUnit == 0)
                    {
                        MessageBox.Error("请输入正确的套数", "提示");
                        return;
                    }
                    // Component rows are shared with other code under keySyncAdd, so the whole
                    // basket is marked checked inside the lock; ToList copies the collection
                    // before ForEach mutates the items.
                    lock (this.keySyncAdd)
                    {
                        this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
                    }
                    this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                else if (this.AutoRedeemButtonContent == "撤消\r\n申购")
                {
                    MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                    return;
                }
                else
                {
                    // Only numeric trade numbers reach here; an unparsable key throws
                    // FormatException and a number missing from ETFTrendViewModels throws
                    // KeyNotFoundException.
                    ETFTrendInfo etfInfo = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)];
                    string status = etfInfo.ETFProcessInfo.Status;
                    // Status "买入" means the basket is being bought; with ETFUnit 0 no new order is
                    // placed and TradeType is only set to "申购" for the pending trade.
                    if (status == "买入")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        if (this.ETFUnit > 0) //买入数量>0
                            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        else
                            etfInfo.ETFProcessInfo.TradeType = "申购";
                        return;
                    }
                    else if (status == "申购")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    else if (status == "买入申购")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        // If the redemption order already went through, only TradeType is set
                        // instead of placing another create order.
                        if(etfInfo.ETFProcessInfo.RedemptionEntrustIsSuccess==false)
                            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        else
                            etfInfo.ETFProcessInfo.TradeType = "申购";
                        return;
                    }
                }
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                // Cancelling here only resets the caption back to idle; no order is withdrawn in
                // this method.
                if (MessageBox.Confirm("确定取消申购？") == MessageBoxResult.Yes)
                {
                    this.BuyETFAndRedeemButtonContent = "买入\r\n申购";
                }
            }
        }

        // From ETFTrendViewModel.Parameters.cs: OneKeyBuyAndRedeem.
        /// <summary>
        ///一键买入赎回
        /// </summary>
        private void OneKeyBuyAndRedeem()
        {
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回已经在进行中", "提示");
                return;
            }
            if (MessageBox.Confirm("确定开始一键买入赎回？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int i_ETFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[i_ETFNo].ETFProcessInfo.Status;
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许一键买入赎回", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                // Only checked components take part in buy-and-redeem, so at least one must be
                // checked.
                if (!this.ComponentInfos.Any(t => t.IsChecked == true))
                {
                    MessageBox.Error("请选择正确的序号", "提示");
                    return;
                }
            }
            // The stored TradeType of the trade number decides which operation runs, so this
            // follows whatever an earlier button set.
            string tradeType = this.ETFTrendViewModels[i_ETFNo].ETFProcessInfo.TradeType;
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, tradeType, false);
        }

        // From ETFTrendViewModel.Parameters.cs: OneKeyRedeem.
        /// <summary>
        ///一键赎回
        /// </summary>
        private void OneKeyRedeem()
        {
            if (this.currentETFCodeInfo == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定赎回？") != MessageBoxResult.Yes)
                return;
            lock (this.keySyncAdd)
            {
                // An empty component list is rejected before the auto-create check so the user
                // sees the more basic error first.
                if (this.ComponentInfos.Count == 0)
                {
                    MessageBox.Error("请选择成份股", "提示");
                    return;
                }
            }
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                // Redemption needs at least one component with Available above zero; the lock
                // keeps the list stable while it is scanned.
                if (!this.ComponentInfos.Any(item => item.Available > 0))
                {
                    MessageBox.Error("ETF成份股不足,无法赎回", "提示");
                    return;
                }
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "赎回", false);
        }

        // From ETFTrendViewModel.Parameters.cs: OneKeySellOff.
        /// <summary>
        ///一键抛售
        /// </summary>
        private void OneKeySellOff()
        {
            if (this.currentETFCodeInfo == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定抛售？") != MessageBoxResult.Yes)
                return;
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在买入申购中，请先撤消买入申购", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "抛售", false);
        }

        // From ETFTrendViewModel.Parameters.cs: ShowSingleEntrust.
        /// <summary>
        ///单个委托
        /// </summary>
        private void ShowSingleEntrust()
        {
            // The button toggles the panel; hiding it returns at once without refreshing or
            // loading orders.
            this.IsShowSingleEntrust = !this.IsShowSingleEntrust;
            if (!this.IsShowSingleEntrust)
                return;
            // Refresh runs in the background and is not awaited, so the list built below may come
            // from the data held before the refresh ends.
            System.Threading.Tasks.Task.Run(new Action(this.Refresh));
            if (this.TradeNoInfo == null || this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                return;
              int i_ETFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            // Order lists are guarded by keySync, a different lock from the component lock
            // keySyncAdd.
            lock (this.keySync)
            {
                List<EntrustQryResponse> allEntrusts 
                    = this.ETFTrendViewModels[i_ETFNo].EntrustInfos;
                // With OnlyShowCanCancel set, only buy or sell orders whose status is "1", "2" or
                // "6" are kept; orders with any other side or status are left out.
                entrustInfos = this.OnlyShowCanCancel
                    ? allEntrusts.Where(item => 
                    (item.EntrustBs == "B" && (item.EntrustStatus == "1" || item.EntrustStatus == "2" || item.EntrustStatus == "6"))
                 || (item.EntrustBs == "S" && (item.EntrustStatus == "1" || item.EntrustStatus == "2" || item.EntrustStatus == "6")))
                    .ToList()
                    : allEntrusts.ToList();
                this.EntrustInfos = this.SortEntrustInfos
                    (entrustInfos).GoObservableCollection();
            }
        }

        // From ETFTrendViewModel.MonitorData.cs: CreateComponentInfo.
        /// <summary>
        /// 根据成分股查询结果和行情快照构造成分股信息
        /// </summary>
        /// <param name="componentResponse"></param>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        private ETFComponentInfo CreateComponentInfo(ETFComponentQryResponse componentResponse, QuoteSnapshot quoteSnapshot)
        {
            PositionQryResponse position = null;
            lock (((TradeData)this.SecuUser.TradeData).PositionLocker)
            {
                if (this.SecuUser.TradeData.PositionInfos != null && this.SecuUser.TradeData.PositionInfos.Count > 0)
                {
                    position = this.SecuUser.TradeData.PositionInfos.FirstOrDefault(p => p.StockCode == componentResponse.ComponentCode);
                }
            }
            ETFComponentCodeHandicapInfo handicapInfo = this.HandicapCalculator.GetHandicapInfo(quoteSnapshot, this.StockPriceType, 0);
            ETFComponentInfo componentInfo = new ETFComponentInfo();
            componentInfo.IsChecked = true;
            componentInfo.ComponentMarket = componentResponse.ComponentMarket;
            componentInfo.DealAmount = 0;
            componentInfo.WaitAmount = 0;
            componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
            componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100L;
            componentInfo.ChangePct = quoteSnapshot == null ? decimal.Zero : quoteSnapshot.ChangePct;
            componentInfo.Schedule = 0d;
            componentInfo.ComponentName = componentResponse.ComponentName;
            componentInfo.IsReplace = false;
            componentInfo.IsPosition = false;
            componentInfo.ReplaceRatio = componentResponse.ReplaceRatio;
            componentInfo.EnableAmount = position == null ? 0 : position.EnableAmount;
            componentInfo.HoldAmount = position == null ? 0 : position.CurrentAmount;
            componentInfo.ComponentCode = componentResponse.ComponentCode;
            componentInfo.ComponentUnit = componentResponse.ComponentAmount;
            componentInfo.LastPrice = quoteSnapshot == null ? 0d : ((double)quoteSnapshot.LastPrice == 0d ? (double)quoteSnapshot.PreClose : (double)quoteSnapshot.LastPrice);
            componentInfo.BuyHandicapPrice = this.HandicapCalculator.GetComponentCodeHandicapPrice(componentInfo, quoteSnapshot, '1', this.StockPriceType);
            componentInfo.SellHandicapPrice = this.HandicapCalculator.GetComponentCodeHandicapPrice(componentInfo, quoteSnapshot, '2', this.StockPriceType);
            componentInfo.PreClose = quoteSnapshot == null ? 0d : (double)quoteSnapshot.PreClose;
            componentInfo.ReplaceFlag = componentResponse.ReplaceFlag;
            componentInfo.ReplaceBalance = componentResponse.ReplaceBalance;
            componentInfo.ComponentTradeStatus = quoteSnapshot == null ? dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56962) : quoteSnapshot.TradeStatus.ToString();
            return componentInfo;
        }

        // From ETFTrendViewModel.MonitorData.cs: InitTradeControl.
        /// <summary>
        /// 全局初始化控制台的默认值
        /// </summary>
        private void InitTradeControl()
        {
            this.IsTradeControlEnabled = true;
            this.BasketUnit = 1;
            this.StocksOffsetType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56920);
            this.StocksOffsetAmount = 0.0;
            this.StockPriceType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56934);
            this.ETFPriceType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56934);
            this.TradeRatio = 100;
            this.IsPosition = false;
            this.ExceptBuyUpCode = false;
            this.ExceptBuyDownCode = false;
            this.ExceptSellUpCode = false;
            this.ExceptSellDownCode = false;
            this.AutoPurchaseButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54656);
            this.AutoRedeemButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54644);
            this.BuyBasketAndPurchaseButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54668);
            this.BuyETFAndRedeemButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54680);
            this.isAutoWithdrawing = false;
            this.StockTimer.Stop();

            this.IsComponentCheckedAll = true;
            this.EstimateBalance = 0.0;
            this.ETFDealAmount = 0;
            this.ETFWaitAmount = 0;
        }

        // From ETFTrendViewModel.MonitorData.cs: OnComponentTrade.
        /// <summary>
        /// 成分股 交易事件
        /// </summary>
        /// <param name="obj"></param>
        private void OnComponentTrade(bool obj)
        {
            this.Trade(this.ComponentInfo, obj); 
        }

        // From ETFTrendViewModel.MonitorData.cs: OnRefreshTimer.
        /// <summary>
        /// 定时刷新表格
        /// </summary>
        private void OnRefreshTimer()
        {
            Execute.OnUIThread(new Action(this.RefreshTable));
        }

        // From ETFTrendViewModel.MonitorData.cs: OnReplaceChecked.
        /// <summary>
        /// 现金替代 选中事件
        /// </summary>
        /// <param name="isAuto"></param>
        private void OnReplaceChecked(bool isAuto)
        {
            ETFComponentCodeReplaceInfo replaceInfo = GetCalculateReplace(ComponentInfo, isAuto);
            var componentInfo = new ETFComponentInfo();
            lock (this.m_ComponentLocker)
            {
                componentInfo = ComponentInfos.FirstOrDefault(p => p.ComponentCode == ComponentInfo.ComponentCode);
            }

            componentInfo.IsReplace = isAuto;
            componentInfo.ReplaceBalance = replaceInfo.ReplaceBalance;
            componentInfo.EntrustAmount = replaceInfo.EntrustAmount;
            EstimateBalance += replaceInfo.DifEstimateBalance;

            if (!isAuto)
            {
                this.Trade(componentInfo, componentInfo.IsPosition);
            }
        }

        // From ETFTrendViewModel.MonitorData.cs: ShowTrendInfo.
        /// <summary>
        /// 根据请求编号恢复监控界面
        /// </summary>
        /// <param name="tradeRequestNo"></param>
        private void ShowTrendInfo(int tradeRequestNo)
        {
            this.RefreshTimer.Stop();
            this.IsTradeControlEnabled = false;
            ETFProcessInfo processInfo = this.ETFTrendViewModels[tradeRequestNo].ETFProcessInfo;
            this.ETFCode = processInfo.ETFCode;
            this.LoadETFCodeInfo();
            this.ProcessStatus = processInfo.Status;

            lock (this.m_TradeInfoLocker)
            {
                ETFTradeInfo tradeInfo = this.ETFTrendViewModels[tradeRequestNo].ETFTradeInfo;
                this.ETFUnit = tradeInfo.ETFEntrustAmount;
                this.ETFDealAmount = tradeInfo.ETFDealAmount;
                this.ETFWaitAmount = tradeInfo.ETFWaitAmount;
                this.ETFPrice = tradeInfo.ETFHandicapPrice;
                this.IOPV = tradeInfo.ETFIOPV;
                this.ETFEnableAmount = tradeInfo.ETFEnableAmount;
                this.ETFRedeemAmount = tradeInfo.ETFRedeemAmount;
                this.BasketUnit = tradeInfo.BasketUnit;
                this.StockPriceType = tradeInfo.StockHandicap;
                this.StocksOffsetType = tradeInfo.StocksOffsetType;
                this.StocksOffsetAmount = tradeInfo.StocksOffsetAmount;
                this.ETFPriceType = tradeInfo.ETFHandicap;
                this.IsPosition = tradeInfo.IsPosition;
                this.ExceptBuyUpCode = tradeInfo.ExceptBuyUpCode;
                this.ExceptBuyDownCode = tradeInfo.ExceptBuyDownCode;
                this.ExceptSellUpCode = tradeInfo.ExceptSellUpCode;
                this.ExceptSellDownCode = tradeInfo.ExceptSellDownCode;
            }

            List<ETFMonitorInfo> monitorInfos = this.ETFTrendViewModels[tradeRequestNo].ETFMonitorInfos;
            ETFMonitorInfo monitorInfo = this.GetLastMonitorInfo(monitorInfos);
            this.MonitorInfos = new ObservableCollection<ETFMonitorInfo>() { monitorInfo };
            this.UpdateTradeButtons(this.IsTradeUnFinished);

            lock (this.m_ComponentLocker)
            {
                List<ETFComponentInfo> componentInfos = this.ETFTrendViewModels[tradeRequestNo].ComponentDictionary.Values.ToList();
                List<QuoteCode> componentQuoteCodes = new List<QuoteCode>();
                componentInfos.ForEach(p => componentQuoteCodes.Add(new QuoteCode(p.ComponentCode, p.ComponentMarket)));
                this.FastQuotes = new List<QuoteSnapshot>();
                QuoteHelper.GetSnapshotList(componentQuoteCodes, new Action<List<QuoteSnapshot>>(this.OnComponentSnapshotsReceived), null);
            }

            this.UpdateComponentButtons(this.ComponentUnFinished);
            Task.Run(new Action(this.RefreshChartData));

            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            lock (this.m_EntrustLocker)
            {
                List<EntrustQryResponse> trendEntrustInfos = this.ETFTrendViewModels[tradeRequestNo].EntrustInfos;
                entrustInfos = this.OnlyShowCanCancel ? trendEntrustInfos.Where(p => p.CanCancel).ToList() : trendEntrustInfos.ToList();
                this.EntrustInfos = Ex.GoObservableCollection<EntrustQryResponse>(this.SortEntrustInfos(entrustInfos));
            }

            if (processInfo.HasError)
            {
                this.TipContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56974);
                this.logBuilder = new StringBuilder(processInfo.ProcessErrorInfo);
            }
            this.RefreshTimer.Start();
        }

        // From ETFTrendViewModel.MonitorData.cs: UpdateETFInfo.
        /// <summary>
        /// 更新ETF份额单位、盘口价格及IOPV
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        private void UpdateETFInfo(ETFCodeQryResponse etfCodeInfo)
        {
            this.ETFUnit = this.etfCodeInfoDict[etfCodeInfo.FundCode].ReportUnit;
            QuoteSnapshot quoteSnapshot = this.GetQuoteSnapshot(etfCodeInfo.FundCode, etfCodeInfo.ExchangeType);
            this.ETFPrice = quoteSnapshot == null ? 0d : this.HandicapCalculator.GetHandicapInfo(quoteSnapshot, this.ETFPriceType, 0).HandicapPrice;
            this.IOPV = quoteSnapshot == null ? 0d : (double)quoteSnapshot.IOPV;
            this.UpdateETFQuote(etfCodeInfo.FundCode, etfCodeInfo.ExchangeType);
        }

        // From ETFTrendViewModel.MonitorData.cs: UpdateEntrustChartData.
        /// <summary>
        /// 用来更新图表的委托返回刷新
        /// </summary>
        private void UpdateEntrustChartData()
        {
            this.ETFTradeNoDict = new ConcurrentDictionary<string, int>();
            foreach (var EtfItem in this.ETFTrendViewModels)
            {
                var tradeRequestNo = EtfItem.Key;
                var EtfTrendInfo = EtfItem.Value;
                if (EtfTrendInfo.ETFProcessInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49806))
                {
                    foreach (EntrustQryResponse response in EtfTrendInfo.EntrustInfos)
                    {
                        if (response != null)
                        {
                            /*----根据ENTRUSTNO构建图表数据相关的 委托编号--委托请求编号组字典-----*/
                            if (!this.ETFTradeNoDict.ContainsKey(response.EntrustNo))
                            {
                                ETFTradeNoDict.TryAdd(response.EntrustNo, tradeRequestNo);
                            }

                            /*-----------------监控中部分委托结算 成交逻辑--------------------*/
                            if (response.EntrustStatus == '8')
                            {
                                if (!EtfTrendInfo.ComponentDictionary.ContainsKey(response.StockCode))
                                {
                                    continue;
                                }
                                ETFComponentInfo item = EtfTrendInfo.ComponentDictionary[response.StockCode];
                                if (item.Schedule != 1.0 || (item.EntrustAmount <= 0 && item.WaitAmount <= 0 && item.DealAmount == item.CalculateEntrustAmount))
                                {
                                    continue;
                                }
                                item.EntrustAmount = 0;
                                item.WaitAmount = 0;
                                item.DealAmount = item.CalculateEntrustAmount;
                            }
                            var entrustValue = response.EntrustNo;
                            EntrustQryResponse entrust;
                            if (this.SecuUser.TradeData.EntrustDictionary.ContainsKey(entrustValue))
                            {
                                entrust = this.SecuUser.TradeData.EntrustDictionary[entrustValue];
                                if (response.EntrustStatus != '8' && response.EntrustStatus != entrust.EntrustStatus)
                                {
                                    this.UpdateEntrustStatus(tradeRequestNo, entrust);
                                }
                            }
                        }
                    }
                }
            }
        }

        // From ETFTrendViewModel.MonitorData.cs: Withdraw.
        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="arg"></param>
        private void Withdraw(EntrustQryResponse arg)
        {
            if (arg == null)
            {
                return;
            }
            if (!arg.CanCancel)
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (MessageBox.Confirm(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50874), base.GetEntrustNoView(arg.EntrustNo)), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50904)) != MessageBoxResult.Yes)
            {
                return;
            }
            WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser)
            {
                EntrustNo = arg.EntrustNo,
                EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488),
                ExchangeType = arg.ExchangeType
            };
            int requestId = RequestId.New();
            this.AddWithdrawToTimingQueue(withdrawRequest, requestId);
            MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56888), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));                                         
        }

        // From ETFTrendViewModel.MonitorData.cs: WithdrawAll.
        /// <summary>
        /// 全部撤单
        /// </summary>
        private void WithdrawAll()
        {
            if (MessageBox.Confirm(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50830), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310)) != MessageBoxResult.Yes)
            {
                return;
            }
            if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692) || this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (EntrustInfos == null || EntrustInfos.Count == 0)
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (!(from p in EntrustInfos
                  where p.WithdrawFlag == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(17356)
                  select p).Any<EntrustQryResponse>())
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            List<EntrustQryResponse> list = new List<EntrustQryResponse>();
            lock (this.m_EntrustLocker)
            {
                list = (from o in EntrustInfos
                        where o.WithdrawFlag == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(17356)
                        select o).ToList<EntrustQryResponse>();
            }
            foreach (EntrustQryResponse local in list)
            {
                WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser)
                {
                    EntrustNo = local.EntrustNo,
                    EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488),
                    ExchangeType = local.ExchangeType
                };
                int num2 = RequestId.New();
                this.AddWithdrawToTimingQueue(withdrawRequest, num2);
            }
            MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56672) + list.Count, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
        }

        // From ETFTrendViewModel.ComponentCalc.cs: GetProcessStatusFlag.
        /// <summary>
        /// 获取交易状态的标识
        /// </summary>
        /// <param name="processStatus">交易状态</param>
        /// <returns>状态标识</returns>
        private int GetProcessStatusFlag(string processStatus)
        {
            // Unknown statuses give flag 0, while the fixed terminal statuses give 1.
            switch (processStatus)
            {
                case "ApplyForPut":
                    return this.YgRxz4bRuI();
                case "PutPartSuccess":
                    return this.CvZuvwSjHx();
                case "PutFailed":
                    return this.QGuutbCsTN();
                case "ApplyForRedeem":
                    return 1;
                case "StartEntryOrder":
                    return this.NS5uh1vihu();
                case "CancleOrderOK":
                    return 1;
                case "ReCancleOrderOK":
                    return 1;
                case "StartCancleOrder":
                    return this.vwQuMxuFYP();
                case "CancleOrderSent":
                    return 1;
                case "RollBack":
                    return 1;
                default:
                    return 0;
            }
        }

        // From ETFTrendViewModel.ComponentCalc.cs: GetProcessStatusValue.
        /// <summary>
        /// 获取交易状态的数值
        /// </summary>
        /// <param name="processStatus">交易状态</param>
        /// <returns>状态数值</returns>
        private int GetProcessStatusValue(string processStatus)
        {
            // All statuses without a computed value, including unknown ones, give 0.
            switch (processStatus)
            {
                case "ApplyForPut":
                    return this.rcYuNIGVfq();
                case "PutPartSuccess":
                    return this.UH1uUuZvJd();
                case "PutFailed":
                    return this.MWxug5YEaZ();
                case "ApplyForRedeem":
                    return 0;
                case "StartEntryOrder":
                    return this.t9yuwDC4N9();
                case "CancleOrderOK":
                    return 0;
                case "ReCancleOrderOK":
                    return 0;
                case "StartCancleOrder":
                    return this.t9yuwDC4N9();
                case "CancleOrderSent":
                    return 0;
                case "RollBack":
                    return 0;
                default:
                    return 0;
            }
        }

        // From ETFTrendViewModel.ComponentCalc.cs: JsonToViewProcessStatus.
        /// <summary>
        /// 获取jsonConfig的交易状态
        /// </summary>
        /// <param name="processStatus">交易状态</param>
        /// <returns>显示的交易状态</returns>
        private string JsonToViewProcessStatus(string processStatus)
        {
            string viewStatus = string.Empty;

            // Unknown statuses display "未知".
            switch (processStatus)
            {
                //申报
                case "ApplyForPut":
                    viewStatus = this.kPoxKDMfCc();
                    break;
                case "PutPartSuccess":
                    viewStatus = this.IpRxmWZPZP();
                    break;
                case "PutFailed":
                    viewStatus = this.q5Nx7fqVFr();
                    break;
                // 赎回
                case "ApplyForRedeem":
                    viewStatus = ("赎回全部委托成功");
                    break;
                //申赎报开始委托
                case "StartEntryOrder":
                    viewStatus = ("正在申赎报单");
                    break;
                case "CancleOrderOK":
                    viewStatus = ("申赎撤单完成");
                    break;
                //撤失败再次发起撤单
                case "ReCancleOrderOK":
                    viewStatus = this.r8rxOwLUYq();
                    break;
                //发起撤单
                case "StartCancleOrder":
                    viewStatus = ("正在撤单");
                    break;
                //近期撤单已发送
                case "CancleOrderSent":
                    viewStatus = ("撤单已发送");
                    break;
                //申赎回退
                case "RollBack":
                    viewStatus = ("申赎回退");
                    break;
                default:
                    viewStatus = ("未知");
                    break;
            }

            // Besides returning the text, this sets ProcessStatus as a side effect.
            this.ProcessStatus = viewStatus;
            return viewStatus;
        }

        // From ETFTrendViewModel.ComponentCalc.cs: QueryETFInfo.
        /// <summary>
        /// Waits one second before reading the balance for the given exchange type, without
        /// blocking the UI thread.
        /// </summary>
        private async void QueryETFInfo(string fundCode, string ETFExchangeType)
        {
            //打开日志获取器
            LogHelper.InfoWrite("ETFETF筛选" + fundCode);
            //等待1秒
            await System.Threading.Tasks.Task.Delay(1* 1000);
            this.ActiveStatus = ETFExchangeType;
            // The cache key is "ETFAvailBalance" followed by the exchange type, so each exchange
            // type has its own balance.
            string Balance = "ETFAvailBalance" + this.ActiveStatus;
            this.EnableBalance = (double)CacheData.QueryParameter(Balance);
            //打开日志获取器
            LogHelper.InfoWrite("ETFETFBalance" + EnableBalance);
        }

        // From ETFTrendViewModel.BatchEntrust.cs: ETFBatchEntrust.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ETFBatchEntrust(string tradeNo, string tradeType, bool isUpdateEntrust = false)
        {
            int currentTradeNo = 0;
            if (tradeNo == "new" || tradeNo == string.Empty)
            {
                // A new batch number is one above the highest number in use, or 1 when there are
                // none. Numbers are not reused while higher ones remain, so gaps can appear. For
                // example, keys {1, 2, 5} give 6.
                currentTradeNo = ETFTrendViewModels.Count == 0 ? 1 : (ETFTrendViewModels.Keys.Max() + 1);
                // This must run before the basket orders are sent. BatchEntrustWhole only places
                // orders for components whose CalculateEntrustAmount is above zero, and those
                // values are set here.
                CalcutateComponentEntrust();
                ETFBatchEntrustHelper(currentTradeNo, tradeType, isUpdateEntrust);
            }
            else
            {
                // 当新申赎委托没有成功时，需要更新前台显示
                currentTradeNo = int.Parse(tradeNo);
                // An existing batch is updated in place, so the number must already be a key in
                // ETFTrendViewModels. A value that is not numeric makes int.Parse throw, and an unknown
                // number throws on the indexer.
                ETFTrendViewModels[currentTradeNo].ETFProcessInfo.Direction = mrSxaDFeja(tradeType);
                ETFTrendViewModels[currentTradeNo].ETFProcessInfo.CompleteCount = sGgxdCasWL(tradeType);
                ETFTrendViewModels[currentTradeNo].ETFProcessInfo.EntrustCount = jVexSWLFQN(tradeType);
                ETFTrendViewModels[currentTradeNo].ETFProcessInfo.Status = rkcxCQaZZa(tradeType);
                ETFTrendViewModels[currentTradeNo].ETFProcessInfo.TradeType = tradeType;

                // The visible row for the batch must already be in ProcessInfos, or First throws.
                // These five values are kept in step with the dictionary entry above.
                ProcessInfos.First(s => s.TradeNo == currentTradeNo).Direction = mrSxaDFeja(tradeType);
                ProcessInfos.First(s => s.TradeNo == currentTradeNo).CompleteCount = sGgxdCasWL(tradeType);
                ProcessInfos.First(s => s.TradeNo == currentTradeNo).EntrustCount = jVexSWLFQN(tradeType);
                ProcessInfos.First(s => s.TradeNo == currentTradeNo).Status = rkcxCQaZZa(tradeType);
                ProcessInfos.First(s => s.TradeNo == currentTradeNo).TradeType = tradeType;
            }

            // The tip text, the StringBuilder and the error flags are cleared before dispatch.
            // Messages from the previous run then do not carry into this one.
            TipContent = string.Empty;
            logBuilder = new StringBuilder();

            ETFTrendViewModels[currentTradeNo].ETFProcessInfo.HasError = false;
            ETFTrendViewModels[currentTradeNo].ETFProcessInfo.ProcessErrorInfo = string.Empty;

            // The exclusion codes are copied into the batch when the run starts, so the batch
            // keeps the settings that were active when it ran.
            ETFTrendViewModels[currentTradeNo].ETFTradeInfo.ExceptBuyUpCode = ExceptBuyUpCode;
            ETFTrendViewModels[currentTradeNo].ETFTradeInfo.ExceptBuyDownCode = ExceptBuyDownCode;
            ETFTrendViewModels[currentTradeNo].ETFTradeInfo.ExceptSellUpCode = ExceptSellUpCode;
            ETFTrendViewModels[currentTradeNo].ETFTradeInfo.ExceptSellDownCode = ExceptSellDownCode;

            // A trade type that matches no case sends nothing. The batch row still exists and its
            // error state has still been reset.
            switch (tradeType)
            {
                case ApplicationConst.BuyBasket:
                case ApplicationConst.SaleBasket:
                    {
                        BatchEntrustWhole(currentTradeNo, tradeType, tradeType == ApplicationConst.SaleBasket ? '2' : '1', isUpdateEntrust);
                        break;
                    }
                case ApplicationConst.BuyETF:
                case ApplicationConst.SaleETF:
                    {
                        BatchEntrustETF(currentTradeNo, tradeType, tradeType == ApplicationConst.SaleETF ? '2' : '1', isUpdateEntrust);
                        break;
                    }
                case ApplicationConst.RestartPurchase:
                    {
                        ETFSwap(currentTradeNo, tradeType);
                        break;
                    }
                case ApplicationConst.RestartRedeem:
                    {
                        ETFSwapRedemption(currentTradeNo, tradeType);
                        break;
                    }
                case ApplicationConst.BuyWholeByPurchase:
                    {
                        BuyBasketAndPurchase(currentTradeNo, tradeType, isUpdateEntrust);
                        break;
                    }
                case ApplicationConst.BuyETFAndRedeem:
                    {
                        BuyETFAndRedeem(currentTradeNo, tradeType, isUpdateEntrust);
                        break;
                    }
                case ApplicationConst.AutoPurchase:
                    {
                        AutoComposePurchase(currentTradeNo, tradeType, isUpdateEntrust);
                        break;
                    }
                case ApplicationConst.AutoRedeem:
                    {
                        AutoComposeRedemption(currentTradeNo, tradeType, isUpdateEntrust);
                        break;
                    }
            }
        }

        // From ETFTrendViewModel.TradeNoInfo.cs: PurchaseExecMethod.
        /// <summary>
        /// 自动申购
        /// </summary>
        private void PurchaseExecMethod()
        {
            // Amount is capped at one ETF unit; with an ETFUnit of 1000000, an amount of 1000001
            // is rejected.
            if (EntrustAmount > ETFUnit)
            {
                MessageBox.Error("委托数量不能超过ETF份额单位!", "提示");
                return;
            }
            if (EntrustBS == '1')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    // With no process selected, all components are marked confirmed before a new
                    // purchase is queried.
                    lock (keySyncAdd)
                    {
                        ComponentInfos.ToList().ForEach(s => s.IsConfirmed = "是");
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Purchase, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).TradeType == ETFTradeTypeValue.Purchase)
                {
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Purchase, true);
                }
                else
                {
                    MessageBox.Error("当前通道正在进行一篮子买入操作!", "提示");
                    return;
                }
            }
            else if (EntrustBS == '2')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    MessageBox.Error("处理中查询项不包含赎回!", "提示");
                    return;
                }
                if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.Complete)
                {
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Redeem, true);
                }
                else
                {
                    MessageBox.Error("处理中查询项不包含赎回!", "提示");
                    return;
                }
            }
        }

        // From ETFTrendViewModel.TradeNoInfo.cs: RedeemExecMethod.
        /// <summary>
        /// 自动赎回
        /// </summary>
        private void RedeemExecMethod()
        {
            if (EntrustBS == '1')
            {
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                    TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    lock (keySyncAdd)
                    {
                        // The amount may not exceed the component's remaining amount yet to be
                        // redeemed, checked under the component lock.
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(rQZuYyS9Ro).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.BuyAndRedeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.PartialSuccessful)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(s6JuouD5Ad).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.BuyAndRedeem, true);
                }
                else
                {
                    MessageBox.Error("处理中项不包含批量申购!", "提示");
                    return;
                }
            }
            else if (EntrustBS == '2')
            {
                // The empty placeholder is rejected, but the single-arrival placeholder is allowed
                // and starts a batch redeem.
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull)
                {
                    MessageBox.Error("当前通道不是批量赎回!", "提示");
                    return;
                }
                if (TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(T9UuGTHgxB).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).TradeType == ETFTradeTypeValue.Batch_Redeem)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(YXnuWkjh2y).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else if (ProcessInfos.FirstOrDefault(IsCurrentTradeNo).Status == ETFStatus.Successful)
                {
                    lock (keySyncAdd)
                    {
                        if (EntrustAmount > ComponentInfos.FirstOrDefault(XeouV9Z1xh).EntrustAmount)
                        {
                            MessageBox.Error("本次委托数量不能大于当前通道尚未赎回的数量!", "提示");
                            return;
                        }
                    }
                    QueryEntrustReq(TradeNoInfo.TradeNoKey, ETFTradeTypeValue.Batch_Redeem, true);
                }
                else
                {
                    MessageBox.Error("当前通道不是批量赎回!", "提示");
                    return;
                }
            }
        }

        // From ETFTrendViewModel.TradeNoInfo.cs: TradeNoChangeComponentCodes.
        /// <summary>
        /// ETF过程信息发生变化的处理，计算并显示ETF成份信息
        /// 处理不同通道时进行区分处理
        /// </summary>
        /// <param name="showAllMsg">显示所有ETF成份信息，默认是false 否</param>
        private void TradeNoChangeComponentCodes(bool showAllMsg)
        {
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return;
            }
            int innerTradeNo=int.Parse(TradeNoInfo.TradeNoKey);

            List<ETFComponentInfo> listETFComponents=new List<ETFComponentInfo>();
            lock (keySyncAdd)
            {
                // showAllMsg shows only confirmed components ("是").
                if (showAllMsg)
                {
                    // Indexed without a key check, unlike TradeNoChanged, so the trade number must
                    // exist.
                    listETFComponents = ETFTrendViewModels[innerTradeNo]
                    .ComponentDictionary.Values.Where(s => s.IsConfirmed == "是")
                    .ToList();
                }
                else
                {
                    listETFComponents = ETFTrendViewModels[innerTradeNo]
                    .ComponentDictionary.Values.ToList();
                }
                ComponentInfos = ConvertList(listETFComponents).GoObservableCollection();
             }
        }

        // From ETFTrendViewModel.ListConvert.cs: BasketUnitChanged.
        /// <summary>
        /// 成分股份数位置更改联动
        /// </summary>
        private void BasketUnitChanged()
        {
            if (currentETFCodeInfo == null)
            {
                return;
            }
            var position = (double)this.BasketUnit / this.vUdumQKSXK;
            var etfCodeInfo = etfCodeInfoDict[currentETFCodeInfo.FundCode];
            var reportUnit = etfCodeInfo.ReportUnit;
            this.ETFUnit = (int)Math.Floor(Convert.ToDouble((long)reportUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
            double estimateBalance = 0;

            lock (keySyncAdd)
            {
                foreach (var item in this.ComponentInfos)
                {
                    item.EntrustAmount = this.AdjustTrendEntrustAmount(item);
                    item.ReplaceBalance = item.ReplaceBalance == 0 ? 0 : item.ReplaceBalance * position;
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
            }

            //篮子信息
            this.EstimateBalance = estimateBalance;    //预估资金
        }

        // From ETFTrendViewModel.ListConvert.cs: ETFPriceTypeChanged.
        /// <summary>
        /// etf点价方式
        /// </summary>
        private void ETFPriceTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
            }
            else
            {
                var intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.ETFHandicap = this.ETFPriceType;
            }
        }

        // From ETFTrendViewModel.ListConvert.cs: GetAllMonitorStatus.
        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetAllMonitorStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.MonitorWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorPause)
                {
                    // 交易暂停
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorEndPause;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorEndPause)
                {
                    // 交易暂停完成
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorEndPause;
                }
            }
            return itemStatus;
        }

        // From ETFTrendViewModel.ListConvert.cs: GetChildListTradeNoStatus.
        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetChildListTradeNoStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.ETFWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
            }
            return itemStatus;
        }

        // From ETFTrendViewModel.ListConvert.cs: GetCurrentTradeNoStatus.
        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetCurrentTradeNoStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.ETFWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFPause)
                {
                    // 交易暂停
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFEndPause;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFEndPause)
                {
                    // 交易暂停完成
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFEndPause;
                }
            }
            return itemStatus;
        }

        // From ETFTrendViewModel.ListConvert.cs: ReplaceFlagChanged.
        /// <summary>
        /// 替代标记位置更该
        /// </summary>
        /// <param name="switchOn"></param>
        private void ReplaceFlagChanged(bool switchOn)
        {
            if (currentETFCodeInfo == null)
            {
                return;
            }
            if (switchOn)
            {
                var positionAmount = 0;
                lock (SecuUser.TradeData.PositionLocker)
                {
                    if (SecuUser.TradeData.PositionInfos.Any(n => n.CostPrice == 0 && n.SecurityCode == currentETFCodeInfo.FundCode))
                    {
                        positionAmount = SecuUser.TradeData.PositionInfos.First(n => n.CostPrice == 0 && n.SecurityCode == currentETFCodeInfo.FundCode).CurrentAmount;
                    }
                }
                this.ETFUnit = positionAmount > this.ETFUnit ? 0 : this.ETFUnit - positionAmount;   //当前篮子ETF 份数
            }
            else
            {
                this.ETFUnit = etfCodeInfoDict[currentETFCodeInfo.FundCode].ReportUnit;
            }
            foreach (var item in this.ComponentInfos)
            {
                this.ReplaceComFlagChanged(item, switchOn);
            }
        }

        // From ETFTrendViewModel.ListConvert.cs: StockPriceTypeChanged.
        /// <summary>
        /// 申赎篮子点价方式联动监控变动
        /// </summary>
        private void StockPriceTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {


            }
            else
            {
                var intTradeNoKey = int.Parse(TradeNoInfo.TradeNoKey);

                ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StockHandicap = StockPriceType;
            }
        }

        // From ETFTrendViewModel.ListConvert.cs: StocksOffsetAmountChanged.
        /// <summary>
        /// 固定份数 or 金额
        /// </summary>
        private void StocksOffsetAmountChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
            }
            else
            {
                int intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StocksOffsetAmount = this.StocksOffsetAmount;
            }
        }

        // From ETFTrendViewModel.ListConvert.cs: StocksOffsetTypeChanged.
        /// <summary>
        /// 委托数量调整方式
        /// </summary>
        private void StocksOffsetTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {

            }
            else
            {
                int intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StocksOffsetType = this.StocksOffsetType;
            }
        }

        // From ETFTrendViewModel.ListConvert.cs: TradeRatioChanged.
        /// <summary>
        /// 交易比例变更，重新计算篮子份数与委托数量
        /// </summary>
        /// <param name="tradeRatio"></param>
        private void TradeRatioChanged(int tradeRatio)
        {
            if (currentETFCodeInfo == null || this.ComponentInfos == null || this.TradeNoInfo == null)
            {
                return;
            }
            double estimateBalance = 0;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
                var reportUnit = etfCodeInfoDict[currentETFCodeInfo.FundCode].ReportUnit;
                this.ETFUnit = (int)Math.Floor(Convert.ToDouble((long)reportUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
                foreach (var item in this.ComponentInfos)
                {
                    if (item.ReplaceFlag == '1' || item.ReplaceFlag == '0')
                    {
                        if (item.IsReplace)
                        {
                            continue;
                        }
                        var entrustAmount = (int)Math.Floor(Convert.ToDouble(item.ComponentUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100 - item.WaitAmount - item.DealAmount;
                        if (item.IsPosition)
                        {
                            entrustAmount -= item.HoldAmount;
                        }
                        entrustAmount = entrustAmount <= 0 ? 0 : entrustAmount;
                        item.EntrustAmount = TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew ? entrustAmount : (item.EnableAmount < entrustAmount ? item.EnableAmount : entrustAmount);
                    }
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
            }
            else
            {
                var intTradeNoKey = int.Parse(TradeNoInfo.TradeNoKey);
                var reportUnit = etfCodeInfoDict[currentETFCodeInfo.FundCode].ReportUnit;
                ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StockHandicap = StockPriceType;
                lock (keySync1)
                {
                    var tradeInfo = ETFTrendViewModels[intTradeNoKey].ETFTradeInfo;
                    this.ETFUnit = (int)Math.Floor(Convert.ToDouble(((long)reportUnit - tradeInfo.ETFWaitAmount - tradeInfo.ETFDealAmount) * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
                }
                foreach (var item in ETFTrendViewModels[intTradeNoKey].ComponentDictionary.Values)
                {
                    if (item.ReplaceFlag == '1' || item.ReplaceFlag == '0')
                    {
                        if (item.IsReplace)
                        {
                            continue;
                        }
                        var entrustAmount = (int)Math.Floor(Convert.ToDouble(item.ComponentUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100 - item.WaitAmount - item.DealAmount;
                        if (item.IsPosition)
                        {
                            entrustAmount -= item.HoldAmount;
                        }
                        entrustAmount = entrustAmount <= 0 ? 0 : entrustAmount;
                        var tradeType = ETFTrendViewModels[intTradeNoKey].ETFProcessInfo.TradeType;
                        item.EntrustAmount = tradeType == ETFArbitrageEnum.ETF_TO_COMPONENT.ToDescription() ? (item.EnableAmount < entrustAmount ? item.EnableAmount : entrustAmount) : entrustAmount;
                    }
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
                var componentList = ETFTrendViewModels[intTradeNoKey].ComponentDictionary.Values.ToList();
                this.ComponentInfos = this.ConvertList(componentList).GoObservableCollection();
            }
            this.EstimateBalance = estimateBalance;    //预估资金
        }

        // From ETFTrendViewModel.ListConvert.cs: UpdateTradeEntrustEntrustPrice.
        /// <summary>
        /// 申报成功，查询委托，刷新后拿到的价格 => 委托价格
        /// </summary>
        /// <param name="responseTradeNo"></param>
        private void UpdateTradeEntrustEntrustPrice(int responseTradeNo)
        {
            Task.Run(() =>
            {
                if (QueryHelper.EntrustAccountInfo != null)
                {
                    var sd = this.ETFTrendViewModels[responseTradeNo];

                    var com = SecuUser.TradeData.QueryEntrust(SecuUser.BrokerKey, SecuUser.FundAccount);
                    lock (keySync)
                    {
                        this.ETFTrendViewModels[responseTradeNo].EntrustInfos = com;
                        SetEntrustAmount(this.ETFTrendViewModels[responseTradeNo].EntrustInfos.Where(x =>
                            x.SecurityCode == this.TradeNoInfo.ETFCode ||
                            x.SecurityName == this.TradeNoInfo.ETFAbbrName).ToList(), this.ETFTrendViewModels[responseTradeNo]);
                    }
                }
            });
        }

        // From ETFTrendViewModel.EntrustCounts.cs: ETFComponentQryInfo.
        private async Task<Reply<ETFComponentQryResponse>> ETFComponentQryInfo(string stockCode, string exchangeType)
        {
            ETFComponentQryRequest request = new ETFComponentQryRequest()
            {
                SecuUserId = this.SecuUser.UserId,
                StockCode = stockCode,
                OpStation = TradeHelper.GetOpStationWithCommonQuery(this.SecuUser),
                ExchangeType = exchangeType
            };

            return await this.SecuUser.Api.ETFComponentQueryAsync(request);
        }

        // From ETFTrendViewModel.EntrustCounts.cs: EtfCodeQryAsync.
        private async Task<Reply<ETFCodeQryResponse>> EtfCodeQryAsync()
        {
            ETFCodeQryRequest qryRequest = new ETFCodeQryRequest()
            {
                SecuUserId = this.SecuUser.UserId,
                OpStation = TradeHelper.GetOpStationWithCommonQuery(this.SecuUser),
            };
            return await this.SecuUser.Api.ETFCodeQryAsync(qryRequest);
        }

        // From ETFTrendViewModel.EntrustCounts.cs: InitialTradeEntrust.
        /// <summary>
        /// Rebuilds the fund list from the code query and fills in the unit limits and quotes for
        /// each fund.
        /// </summary>
        private async Task InitialTradeEntrust()
        {
            Reply<ETFCodeQryResponse> detailOrderReply = await this.QueryETFCode();

            // On a failed query, the method returns before Clear, so the previous list stays on
            // screen.
            if (detailOrderReply.Code != 0)
            {
                return;
            }
            this.AppraisalInfos.Clear();
            foreach (var detailOrderQry in detailOrderReply.Datas)
            {
                CombQryRequest combQryRequest = new CombQryRequest { StockCode = detailOrderQry.FundCode };
                // The funds are queried one at a time, awaiting each before the next.
                var combQryReply = await this.SecuUser.Api.CombQryAsync(combQryRequest);
                string componentMinUnit = string.Empty;
                string componentMaxUnit = string.Empty;
                string skimValue = string.Empty;


                // With a failed reply or no rows, the three strings stay empty and the fields
                // below fall back to 0.
                if (combQryReply.Code == 0 && combQryReply.Datas.Count > 0)
                {
                    componentMinUnit = combQryReply.Datas[0].UnitMinQuantity.ToString();
                    componentMaxUnit = combQryReply.Datas[0].UnitMaxQuantity.ToString();
                    skimValue = combQryReply.Datas[0].SkimValue.ToString();
                }
                // Without a quote, the price and change percent are set to 0.
                var quote = this.SecuUser.GetRealTimeData(detailOrderQry.FundCode);

                this.AppraisalInfos.Add(new ETFTrendInfo()
                {
                    ETFProcessInfo = new ETFProcessInfo(),
                    ETFEntrustInfo = new ETFEntrustInfo()
                    {
                        StockCode = detailOrderQry.FundCode,
                        StockName = detailOrderQry.FundName,
                        ExchangeType = detailOrderQry.ExchangeType,
                        ComponentMinUnit = string.IsNullOrWhiteSpace(componentMinUnit) ? 0 : int.Parse(componentMinUnit),
                        ComponentMaxUnit = string.IsNullOrWhiteSpace(componentMaxUnit) ? 0 : int.Parse(componentMaxUnit),
                        SkimValue = string.IsNullOrWhiteSpace(skimValue) ? 0 : decimal.Parse(skimValue),
                        Status = "0",
                        LastPrice = quote == null ? 0 : quote.NewestPrice,
                        ChangePercent = quote == null ? 0 : quote.OrderRange,
                        Etf_Buy_Max_Min = detailOrderQry.Etf_Buy_Max_Min,
                        Etf_Cash_Replace = detailOrderQry.Etf_Cash_Replace,
                        Etf_Sell_Max_Min = detailOrderQry.Etf_Sell_Max_Min,
                        Min_Ceil_Value = detailOrderQry.Min_Ceil_Value,
                        FixBalance = detailOrderQry.FixBalance,
                        OpEntrustWay = TradeHelper.GetOpEntrustWay(this.SecuUser),
                        OpStation = TradeHelper.GetOpStationWithCommonQuery(this.SecuUser)
                    }
                });

            }
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnCommandFive.
        private void OnCommandFive()
        {
            this.ExecuteCommandFive();
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnCommandFour.
        private void OnCommandFour()
        {
            this.ExecuteCommandFour();
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnCommandOne.
        private void OnCommandOne()
        {
            this.ExecuteCommandOne();
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnCommandThree.
        private void OnCommandThree()
        {
            this.ExecuteCommandThree();
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnCommandTwo.
        private void OnCommandTwo()
        {
            this.ExecuteCommandTwo();
        }

        // From ETFTrendViewModel.EntrustCounts.cs: OnTradeEntrustInitialized.
        /// <summary>
        /// IsCompleted is also true for a task that faulted or was cancelled, so the refresh below
        /// runs in those cases too.
        /// </summary>
        private void OnTradeEntrustInitialized(Task task)
        {
            if (task.IsCompleted)
            {
                this.TipContent = "正在加载...";
                this.RefreshEntrustInfos();
                this.RefreshEntrustStatuses();
                // Component infos are refreshed here only for the sentinel keys. Real trade
                // numbers refresh their components through HandleEvenment.
                if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
                {
                    this.RefreshComponentInfos(this.IsTradeUnFinished);
                }
                this.TipContent = "加载完成";
                // Keeps the "加载完成" tip set for 500 ms before it is cleared, blocking the calling
                // thread for that time.
                Thread.Sleep(500);
                this.TipContent = string.Empty;
            }
        }

        // From ETFTrendViewModel.EntrustCounts.cs: PostInitHanderAsync.
        private async Task PostInitHanderAsync(PostInitMessage msg)
        {
            // Order updates are only handled once this message has arrived. Updates sent before
            // registration are not handled here.
            this.MessageBroker.Regist<SecuEntrustUpdateMessage>(this.SecuEntrustUpdateFunc);
        }

        // From ETFTrendViewModel.InitData.cs: ExecuteUpdate.
        private void ExecuteUpdate()
        {
            y1jxnF3SyP();
        }

        // From ETFTrendViewModel.InitData.cs: Init.
        public async void Init()
#pragma warning restore 1998
        {
            fWYubs6vGK();
            PluginCloseService.RegisterCloseService(this);
            // Timer handlers are attached only after this await completes, and each timer ticks
            // once per second.
            await WMvT0TfoYx();
            hVDTU0fBqj();

            dispatcherTimer.Tick += RefreshByTimer;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);

            autoTradeTimer.Tick += autoWithdrawingTimer_Tick;
            autoTradeTimer.Interval = new TimeSpan(0, 0, 0, 1);

            etfTradeNoTimer.Tick += etfTradeNoTimer_Tick;
            etfTradeNoTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        // From ETFTrendViewModel.LoadInfo.cs: LoadingData.
        /// <summary>
        /// Runs the startup load in a fixed order: the ETF list must exist before plans are built,
        /// because LoadProcessInfo walks etfCodeInfoDict. Today's orders must be queried first too,
        /// because plan status depends on them.
        /// </summary>
        public async Task LoadingData()
        {
            TipContent = "准备加载中...";
            await LoadETFCommandsInfo();
            await LoadEntrustInfo();
            LoadProcessInfo();
            ProcessStatus = "撤单";
            FreshProcessInfo();
            await LoadPositionInfo();
            OnlyShowCanCancel = true;
            TipContent = string.Empty;
        }

        // From ETFTrendViewModel.TrendPost.cs: LoadComponentAsync.
    private async void LoadComponentAsync(ETFCodeQryResponse etfCodeInfo)
    {
      // The timer stays stopped while components reload and is restarted even when the query
      // fails.
      this.dispatcherTimer.Stop();
      this.monitorInfo = new ETFMonitorInfo();
      List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
      this.FastQuotes = new List<QuoteSnapshot>();
      Reply<ETFComponentQryResponse> reply = await this.QueryETFComponent(etfCodeInfo.StockCode, etfCodeInfo.ExchangeType);
      if (!reply.HasError)
      {
        List<QuoteCode> componentQuoteCodes = new List<QuoteCode>();
        reply.Result.ForEach((Action<ETFComponentQryResponse>) (e => componentQuoteCodes.Add(new QuoteCode()
        {
          ProdCode = e.ComponentCode,
          MarketCode = Enumerable.FirstOrDefault<string>((IEnumerable<string>) MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(e.ComponentMarket))
        })));
        QuoteHelper.GetSnapshotList(componentQuoteCodes, new Action<List<QuoteSnapshot>>(this.qCKuFtvaGK), (Action) null);
        foreach (ETFComponentQryResponse componentResponse in reply.Result)
        {
          ETFComponentQryResponse e = componentResponse;
          // A component with no matching snapshot in FastQuotes is left out of the list and out of
          // EstimateBalance.
          if (Enumerable.Any<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) this.FastQuotes, (Func<QuoteSnapshot, bool>) (s => s.ProdCode == e.ComponentCode)))
          {
            QuoteSnapshot snapShot = Enumerable.FirstOrDefault<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) this.FastQuotes, (Func<QuoteSnapshot, bool>) (s => s.ProdCode == e.ComponentCode));
            ETFComponentInfo componentInfo = this.hRfTKelUWj(e, snapShot);
            if (this.y72xvgu0Ni(snapShot) == TradeStatus.停牌)
            {
              componentInfo.Status = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018);
              componentInfo.EntrustAmount = 0;
              // A suspended component gets no order amount, and its weight uses the previous close
              // because it has no live price. A zero IOPV gives weight 0 instead of dividing by
              // zero.
              componentInfo.MarketValue = this.IOPV == 0.0 ? 0.0 : componentInfo.ComponentUnit * componentInfo.PreClose / (this.IOPV * this.ETFUnit) * 100.0;
            }
            else
            {
              componentInfo.Status = this.XInxUZ3Bu8(snapShot);
              componentInfo.EntrustAmount = this.GetEntrustAmount(componentInfo);
              // Weight is the component's share of one fund unit's value, in percent. For example,
              // unit 1000, price 10, IOPV 2 and ETFUnit 100000 give 1000*10/(2*100000)*100 = 5.
              componentInfo.MarketValue = this.IOPV == 0.0 ? 0.0 : componentInfo.ComponentUnit * componentInfo.ComponentPrice / (this.IOPV * this.ETFUnit) * 100.0;
            }
            componentInfo.IsScheduleVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57014));
            componentInfo.IsReplaceVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57046));
            componentInfo.IsPositionVisibility = this.IsComponentEditable(componentInfo, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57076));
            // EstimateBalance only grows here and is not reset in this method.
            this.EstimateBalance += this.GetEstimateBalance(componentInfo);
            componentInfos.Add(componentInfo);
          }
        }
        ETFMonitorInfo trendMonitor = this.FwD9gd7KGY.GetETFCodeMonitorInfo(etfCodeInfo, componentInfos, (double[]) null);
        this.MonitorInfos = new ObservableCollection<ETFMonitorInfo>()
        {
          trendMonitor
        };
      }
      // On a failed query this publishes an empty component list.
      this.ComponentInfos = new ObservableCollection<ETFComponentInfo>(componentInfos);
      this.dispatcherTimer.Start();
    }

        // From ETFTrendViewModel.TrendPost.cs: ShowWithInvoke.
    private async Task ShowWithInvoke()
    {
      int wait = SettingService.Read<int>(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54232));
      // The stored setting is never allowed below lSF9vo3ePj; a stored 1 with a floor of 3 becomes
      // 3.
      this.entrustInterval = wait < this.lSF9vo3ePj ? this.lSF9vo3ePj : wait;
      this.ETFTrendViewModels = new Dictionary<int, ETFTrendInfo>();
      Dictionary<int, ETFTrendInfo> dictionary = DataHelper.LoadUserJsonData<Dictionary<int, ETFTrendInfo>>(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54344), ((User) this.SecuUser).FundAccount, ((User) this.SecuUser).InitDate), false, TypeNameHandling.None);
      // With no saved file, lXpTExJ6NR is skipped, and ProcessInfos ends up built from an empty
      // dictionary.
      if (dictionary != null)
      {
        foreach (KeyValuePair<int, ETFTrendInfo> keyValuePair in dictionary)
        {
          // Only trend entries processed on the account's current init date are kept, so data
          // saved on another day is dropped.
          if (keyValuePair.Value.ETFProcesDate == ((User) this.SecuUser).InitDate && !this.ETFTrendViewModels.ContainsKey(keyValuePair.Key))
            this.ETFTrendViewModels.Add(keyValuePair.Key, keyValuePair.Value);
        }
        await this.lXpTExJ6NR();
      }
      this.Uj3TkWCWtU();
      List<ETFProcessInfo> baseProcessInfos = new List<ETFProcessInfo>();
      this.ETFTrendViewModels.Values.ToList<ETFTrendInfo>().ForEach((Action<ETFTrendInfo>) (e => baseProcessInfos.AddRange(e.ProcessInfos.Select<ETFProcessInfo, ETFProcessInfo>((Func<ETFProcessInfo, ETFProcessInfo>) (p => this.YLO9cXBHnH(e, p))))));
      var processInfos = this.ProcessList(baseProcessInfos);
      // The bound collection is replaced on the UI thread because this method may resume on a
      // worker thread.
      Execute.OnUIThread((Action) (() => this.ProcessInfos = new ObservableCollection<ETFProcessInfo>(processInfos)));
    }

        // From ETFTrendViewModel.ETFSwap.cs: WithdrawETFPasket.
        /// <summary>
        /// 撤销该成分股可撤的篮子委托
        /// </summary>
        private async Task WithdrawETFPasket(ETFComponentInfo withdrawCodeInfo)
        {
            var withdrawCodeInfos = from e in EntrustInfos where e.StockCode == withdrawCodeInfo.ComponentCode && e.CanCancel select e;
            // Cancellations are sent one at a time, each awaited before the next.
            foreach (var codeInfo in withdrawCodeInfos)
            {
                await CancelPasket(codeInfo.EntrustNo);
            }
        }

        // From ETFTrendViewModel.TradeNoInfo.cs: AutoWithdrawing.
        /// <summary>
        /// 自动撤单
        /// </summary>
        private void AutoWithdrawing()
        {
            // The two placeholder items are not numeric trade numbers, so they are rejected before
            // int.Parse and the timer is stopped.
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }
            // Auto-withdrawing stops as soon as none of the three runs shows the Executing label.
            if (AutoPurchaseButtonContent != ETFActionName.Executing &&
                BuyBasketAndPurchaseButtonContent != ETFActionName.Executing &&
                AutoRedeemButtonContent != ETFActionName.Executing)
            {
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }


            // ETFTrendViewModels is indexed directly here, so the selected trade number must already have
            // an entry, or a KeyNotFoundException is thrown.
            int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
            string tradeType = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.TradeType;
            // Other trade types fall through without stopping the timer or clearing
            // isAutoWithdrawing.
            if ((tradeType == ETFTradeType.Purchase) || (tradeType == ETFTradeType.Redeem) ||
                (tradeType == ETFTradeType.BuyBasketAndPurchase))
            {
                int entrustCount = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.EntrustCount;
                int completeCount = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.CompleteCount;
                string status = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.Status;
                if ((status == ETFStatus.PartialSuccessful) || (status == ETFStatus.WithdrawPartialSucessful))
                {
                    // Withdrawing continues only while some entrusts are still not complete; once
                    // EntrustCount equals CompleteCount, the code below switches auto-withdrawing
                    // off.
                    if (entrustCount != completeCount)
                    {
                        // The timer is stopped during the pass and restarted afterwards, so ticks
                        // that arrive while the query or withdraw requests are being issued do not
                        // start another pass.
                        autoTradeTimer.Stop();
                        // Alternates between two passes on each period: one pass queries the
                        // entrusts for this channel and sets isWithdrawTurn, the next withdraws using
                        // the component statuses that query refreshed and clears it. Withdrawing
                        // therefore always follows a query.
                        if (isWithdrawTurn)
                        {
                            //撤掉所有未成交、已报未成交、正报未报、废单和未知的
                            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
                            lock (keySyncAdd)
                            {
                                componentInfos = ETFTrendViewModels[innerTradeNo].ComponentDictionary.Values
                                .Where(s => s.Status == ETFComponentStatus.NotTraded
                                || s.Status == ETFComponentStatus.RedeemNotTraded
                                || s.Status == ETFComponentStatus.NotReport
                                || s.Status == ETFComponentStatus.Failed
                                || s.Status == ETFComponentStatus.UnKnown).ToList();
                            }
                            ExceptionWithdraw(componentInfos);
                            isWithdrawTurn = false;
                        }
                        else
                        {
                            QueryEntrustReq(innerTradeNo.ToString(), tradeType, false);
                            isWithdrawTurn = true;
                        }
                        autoTradeTimer.Start();
                        return;
                    }
                }
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
                return;
            }
        }


        // From ETFTrendViewModel.TradeNoInfo.cs: ExceptionWithdraw.
        /// <summary>
        /// 例外撤单
        /// </summary>
        /// <param name="withdrawCodeInfos">例外ETF成份信息集合</param>
        /// <returns>撤单笔数</returns>
        private int ExceptionWithdraw(List<ETFComponentInfo> withdrawCodeInfos)
        {
            int count = 0;
            // Placeholder items are not numeric and have no process, so nothing is withdrawn and
            // the count is 0.
            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return count;
            }

            // Held for the whole loop so the entrust list of this trade number is not changed
            // while it is being scanned.
            lock (keySync)
            {
                int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                if (!ETFTrendViewModels.ContainsKey(innerTradeNo))
                {
                    return count;
                }

                List<EntrustQryResponse> entrustInfos = ETFTrendViewModels[innerTradeNo].EntrustInfos;

                foreach (ETFComponentInfo withdrawCodeInfo in withdrawCodeInfos)
                {
                    // ToList takes a copy of the matching entrusts first, so the list is not
                    // enumerated while requests are sent. Only entrusts that are still CanWithdraw
                    // are sent; a code with no such entrust adds nothing to the count.
                    foreach (EntrustQryResponse entrustInfo in entrustInfos.Where(s => s.StockCode == withdrawCodeInfo.ComponentCode && s.EntrustStatus == ETFEntrustStatus.CanWithdraw).ToList())
                    {
                        WithdrawRequest requestInfo = new WithdrawRequest(SecuUser)
                        {
                            EntrustNo = entrustInfo.EntrustNo,
                            EntrustProp = EntrustJYDelegateTypeV2.Single,
                            ExchangeType = entrustInfo.ExchangeType
                        };
                        int requestId = RequestId.New();
                        SendWithDraw(requestInfo, requestId);
                        // Counts requests sent, not withdrawals confirmed.
                        count++;
                    }
                }
            }
            return count;
        }


        // From ETFTrendViewModel.TradeNoInfo.cs: TradeNoChanged.
        /// <summary>
        /// ETF过程信息发生变化的处理，计算并显示委托信息
        /// 处理不同通道时进行区分处理
        /// </summary>
        /// <param name="showAllMsg">显示所有委托信息，默认是false 否</param>
        private void TradeNoChanged(bool showAllMsg)
        {
            if (TradeNoInfo == null)
            {
                return;
            }

            if (TradeNoInfo.TradeNoKey == DistrictValue.ConstItemNull ||
                TradeNoInfo.TradeNoKey == DistrictValue.ConstSingleArrivalItem)
            {
                return;
            }

            List<EntrustQryResponse> tempEntrustInfo = new List<EntrustQryResponse>();
            lock (keySync)
            {
                // Entrust data is only looked up for a known trade number; for an unknown one, the
                // grid is set to an empty list.
                if (ETFTrendViewModels.ContainsKey(int.Parse(TradeNoInfo.TradeNoKey)))
                {
                    if (showAllMsg)
                    {
                        // showAllMsg keeps only EntrustQry records. With it off, the shared list
                        // is passed as it stands, while the lock is still held.
                        tempEntrustInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].EntrustInfos
                            .Where(s => s.BusinessType == ETFBusinessType.EntrustQry).ToList();
                    }
                    else
                    {
                        tempEntrustInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].EntrustInfos;
                    }
                }
                EntrustInfos = ConvertList1(tempEntrustInfo).GoObservableCollection();
             }
        }


        // From ETFTrendViewModel.TradeNoInfo.cs: autoWithdrawingTimer_Tick.
        /// <summary>
        /// 自动撤单定时器触发
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">触发事件</param>
        private void autoWithdrawingTimer_Tick(object sender, EventArgs e)
        {
            if (isAutoWithdrawing)
            {
                autoWithdrawTickCount++;
                // Runs AutoWithdrawing only on every entrustInterval-th tick, so the timer interval
                // times entrustInterval is the real period; with an interval of 1 s and entrustInterval of
                // 3, a pass happens every 3 s. The counter is reset after the pass, so it never
                // runs past the target.
                if (autoWithdrawTickCount == entrustInterval)
                {
                    AutoWithdrawing();
                    autoWithdrawTickCount = 0;
                }
            }
        }


        // From ETFTrendViewModel.TradeNoInfo.cs: etfTradeNoTimer_Tick.
        private void etfTradeNoTimer_Tick(object sender, EventArgs e)
        {
            if (etfTradeNoTimer.IsEnabled)
            {
                tradeNoTickCount++;
                if (tradeNoTickCount == entrustInterval)
                {
                    // One-shot: the timer disables itself at the target count, so the delayed
                    // entrust query is sent only once per arming.
                    etfTradeNoTimer.IsEnabled = false;
                    if (TradeNoInfo.TradeNoKey != DistrictValue.ConstItemNull 
                        && TradeNoInfo.TradeNoKey != DistrictValue.ConstSingleArrivalItem)
                    {
                        int innerTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                        string tradeType = ETFTrendViewModels[innerTradeNo].ETFProcessInfo.TradeType;
                        QueryEntrustReq(TradeNoInfo.TradeNoKey, tradeType, false);
                    }
                }
            }
        }


        // From ETFTrendViewModel.ListConvert.cs: RefreshByTimer.
        //刷新页面,股票价格需刷新，需要获取买卖点价格
        // 篮子 列表
        private void RefreshByTimer(object sender, EventArgs e)
        {
#if !TestEve
            var curTime = int.Parse(DateTime.Now.ToString("Hmmss"));
            if (curTime < 85959 || curTime > 155959)
            {
                dispatcherTimer.Stop();
                return;
            }
#endif
            Task.Run(() =>
            {
                this.ReloadSelectedData();
            });
        }


        // From ETFTrendViewModel.ListConvert.cs: ReloadSelectedData.
        /// <summary>
        /// 加载数据
        /// </summary>
        private void ReloadSelectedData()
        {
            if (currentETFCodeInfo == null)
            {
                return;
            }
            dispatcherTimer.Stop();
            this.monitorInfo = new ETFMonitorInfo();
            double estimateBalance = 0;
            var reportUnit = 0;
            if (currentETFCodeInfo != null && etfCodeInfoDict.ContainsKey(currentETFCodeInfo.FundCode))
            {
                reportUnit = etfCodeInfoDict[currentETFCodeInfo.FundCode].ReportUnit;
            }

            #region 篮子成分股
            var componentQuoteCodes = new List<QuoteCode>();
            ComponentInfos.ToList().ForEach(x =>
            {
                var quoteCode = x.ComponentCode.Trim();
                if (!String.IsNullOrEmpty(quoteCode))
                {
                    QuoteCode tempCode = new QuoteCode()
                    {
                        Code = x.ComponentCode.Trim(),
                        ExchangeType = x.ComponentMarket,
                        SecurityType = x.IsBoxComponent == "1" ? SecurityTypeEx.STOCK : x.ComponentCategoryId
                    };
                    if (CommonHelper.IsZZBond(tempCode.Code, tempCode.ExchangeType))
                    {
                        tempCode.SecurityType = SecurityType.Bond;
                    }
                    componentQuoteCodes.Add(tempCode);
                }
            });

            //获取组合成分股信息
            this.FastQuotes = new List<QuoteSnapshot>();
            QuoteHelper.GetSnapshotList(componentQuoteCodes, (qs) =>
            {
                this.FastQuotes = qs;
            });

            foreach (var componentInfo in ComponentInfos)
            {
                if (FastQuotes.Any(n => n.Code == componentInfo.ComponentCode && n.ExchangeType == componentInfo.ComponentMarket))
                {
                    var quote = FastQuotes.FirstOrDefault(n => n.Code == componentInfo.ComponentCode && n.ExchangeType == componentInfo.ComponentMarket);
                    componentInfo.ComponentTradeStatus = quote == null ? "-" : quote.TradeStatus.ToString();

                    if (componentInfo.Status != "已执行")
                    {
                        var status = this.GetStatus(quote);
                        componentInfo.Status = status;

                        //买卖价
                        var handicapInfo = this.FwD9gd7KGY.GetHandicapInfo(quote, StockPriceType);
                        componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
                        componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100;

                        //补差额
                        componentInfo.ChangePct = quote == null ? 0 : quote.ChangePct;

                        //市值占比
                        componentInfo.MarketValue = this.IOPV == 0 ? 0 : (componentInfo.ComponentUnit * componentInfo.ComponentPrice) / (this.IOPV * reportUnit) * 100;
                        componentInfo.LastPrice = quote == null ? 0 : (quote.LastPrice == 0 ? quote.PreClose : quote.LastPrice);

                        componentInfo.BuyHandicapPrice = this.FwD9gd7KGY.GetComponentCodeHandicapPrice(componentInfo, quote, '1', StockPriceType);
                        componentInfo.SellHandicapPrice = this.FwD9gd7KGY.GetComponentCodeHandicapPrice(componentInfo, quote, '2', StockPriceType);

                        if (TradeNoInfo.TradeNoKey != AlgorithmContext.PTGlobalInfo.SelectNew && TradeNoInfo.TradeNoKey != AlgorithmContext.PTGlobalInfo.SelectHistory)
                        {
                            //页面数据由刷股数据+From页面初始化需要设置的数据（从后台设置取）组成
                            var responseTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                            lock (keySyncAdd)
                            {
                                if (this.ETFTrendViewModels[responseTradeNo].ComponentDictionary.ContainsKey(componentInfo.ComponentCode))
                                {
                                    var itemInfo = this.ETFTrendViewModels[responseTradeNo].ComponentDictionary[componentInfo.ComponentCode];

                                    //全量股票数据
                                    itemInfo.Status = componentInfo.Status;
                                    itemInfo.ComponentTradeStatus = componentInfo.ComponentTradeStatus;
                                    itemInfo.ComponentPrice = componentInfo.ComponentPrice;
                                    itemInfo.ChangePct = componentInfo.ChangePct;
                                    itemInfo.MarketValue = componentInfo.MarketValue;
                                    itemInfo.LastPrice = componentInfo.LastPrice;
                                    itemInfo.BuyHandicapPrice = componentInfo.BuyHandicapPrice;
                                    itemInfo.SellHandicapPrice = componentInfo.SellHandicapPrice;
                                }
                            }
                        }
                    }

                    estimateBalance += this.ItemEstimateBalance(componentInfo);  //卖出不足部分预估资金
                }
            }

            #endregion 篮子成分股

            #region 篮子信息

            var monitorInfo = this.FwD9gd7KGY.GetETFCodeMonitorInfo(currentETFCodeInfo, ComponentInfos.ToList());
            MonitorInfos = new ObservableCollection<ETFMonitorInfo>
            {
                monitorInfo
            };
            this.EstimateBalance = estimateBalance;    //预估资金

            var etfQuotes = this.GetSnapshots(currentETFCodeInfo.FundCode, currentETFCodeInfo.ExchangeType);
            //计算预估冲减金额
            this.ETFPrice = etfQuotes == null ? 0 : Convert.ToDouble(this.FwD9gd7KGY.GetHandicapInfo(etfQuotes, ETFPriceType).HandicapPrice);
            this.IOPV = etfQuotes == null ? 0 : Convert.ToDouble(etfQuotes.IOPV);

            #endregion 篮子信息

            dispatcherTimer.Start();
        }


        // From ETFTrendViewModel.EntrustCounts.cs: HandleEvenment.
        /// <summary>
        /// The component list is refreshed only for real trade numbers, not for the two sentinel
        /// keys.
        /// </summary>
        private void HandleEvenment()
        {
            this.UpdateEntrustInfo(TradeNoInfo.TradeNoKey);
            this.UpdateEntrustStatus(TradeNoInfo.TradeNoKey);
            if (this.TradeNoInfo.TradeNoKey !="-1" && this.TradeNoInfo.TradeNoKey !="-2")
            {
                this.UpdateComponentInfo(ComponentUnFinished);
            }
        }


        // From ETFTrendViewModel.LoadInfo.cs: LoadProcessInfo.
        /// <summary>
        /// 生成计划
        /// </summary>
        private void LoadProcessInfo()
        {
            var baseProcessInfos = new List<ETFProcessInfo>();
            var processInfos = new List<ETFProcessInfo>();

            //先加载昨天及之前未执行完的数据
            var allTrendInfos = ETFTrendHelper.LoadETFTrend();
            allTrendInfos.ForEach(e =>
            {
                baseProcessInfos.Add(e.ETFProcessInfo);
            });

            //加载流程
            foreach (var etf in etfCodeInfoDict)
            {
                // Only ETFs flagged Touse get a plan.
                if (!etf.Value.Touse) continue;
                bool HasEntrustInfo = SecuUser.TradeData.EntrustInfos != null && SecuUser.TradeData.EntrustInfos.Any(e => e.StockCode == etf.Key && e.EntrustProp == "分");
                bool HasPositionInfo = SecuUser.TradeData.PositionInfos != null && SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == etf.Key && p.StockBalance > 0);

                // A new trade number is drawn for every usable ETF, even if the plan is then
                // skipped or already carried over.
                var processInfo = CreateETFKeyValue(etf.Value, TradeUtil.GetUniqueTradeNo());
                // A new plan is made only when no carried-over plan has the same ETF and trade
                // type, so unfinished plans are not duplicated.
                if (!baseProcessInfos.Any(e => e.ETFCode == etf.Key && e.TradeType == processInfo.TradeType))
                {
                    if (HasEntrustInfo)
                    {
                        //存在以前的委托
                        //委托数为0
                        //成功数为0
                        processInfo.EntrustCount = 0;
                        processInfo.CompleteCount = 0;

                        // An existing "分" order for this ETF puts the plan straight into cancel
                        // state, with counts reset to zero.
                        processInfo.Status = "撤单";
                    }
                    else if (processInfo.TradeType == "自动赎回" && !HasPositionInfo)
                    {
                        //不存在委托信息，且是自动赎回批次，且没有持仓数直接跳过
                        continue;
                    }

                    processInfos.Add(processInfo);
                }
            }

            //保存最新的流程
            ETFTrendHelper.SavePlan(processInfos);
            //加载历史流程
            allTrendInfos.ForEach(e =>
            {
                CreateETFETFTrendInfoToViewData(e);
            });

            // The bound list and the trade-number choices come only from new plans.
            ProcessInfos = new ObservableCollection<ETFProcessInfo>(processInfos);
            processInfos.ForEach(p => {
                TradeNoInfos.Add(new ETFTradeNoInfo()
                {
                    TradeNoKey = p.TradeNo.ToString(),
                    TradeNoValue = p.TradeNo.ToString()
                });
            });
        }


    
        // From ETFTrendViewModel.InitData.cs: Order.
        public async Task Order()
        {
            // The checks run in a fixed order and each one returns early. Price and amount limits
            // are checked only when their flags are set. Confirmation comes last, so the user is
            // asked only after every other check has passed.
            if (!CheckInput())
            {
                return;
            }
            if (NeedLimitPrice &&
                !CheckPriceLimit())
            {
                return;
            }
            if (NeedLimitAmount &&
                !CheckAmountLimit())
            {
                return;
            }
            if (NeedConfirmEntrust &&
                !ConfirmEntrust())
            {
                return;
            }
            // Keys "0" and "1" are the two built-in choices set up in InitData. Any other key must
            // parse as an int matching a TradeNo in ProcessInfos, and a status of "0" there blocks
            // a new submission.
            if (TradeNoInfo.TradeNoKey != "0" &&
                TradeNoInfo.TradeNoKey != "1" &&
                ProcessInfos.FirstOrDefault(a => a.TradeNo == int.Parse(TradeNoInfo.TradeNoKey)).Status ==
                "0")
            {
                MessageBox.Info("该算法正在运行中!","ETF申赎");
                return;
            }
            if (ETFCodeInfos == null ||
                ETFCodeInfos.Count() == 0)
            {
                MessageBox.Error("没有可申赎的基金请检查网络连接！","");
                return;
            }
            // A single entry with a null StockCode stops the order and asks the user to retry.
            if (ETFCodeInfos.Any(a => a.StockCode == null))
            {
                MessageBox.Error("请求基金信息失败，请重试！", "");
            }
            else if (ETFCodeInfos.Any(a => a.StockCode != null))
            {
                O1VxcOxYi8();
            }
            else if (ComponentInfos.Any(a => a.ComponentCode != null))
            {
                arDx1dEWOS();
            }
            else
            {
                MessageBox.Error("没有要申购的股票，请选择基金再点击申购！", "");
            }
            await Task.Delay(1);
        }


        // From ETFTrendViewModel.TrendPost.cs: Refresh.
    protected async void Refresh()
    {
      // Without a selected fund, or when single entrust is hidden, the quote and stock code are
      // cleared.
      if (!this.CheckETFCode() || !this.IsShowSingleEntrust)
      {
        this.QuoteCode = (QuoteCode) null;
        this.StockCode = string.Empty;
      }
      else
      {
        List<string> marketCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(this.currentETFCodeInfo.ExchangeType);
        // Only the first keyboard-wizard match within the fund's markets is used.
        QuoteSnapshot snapshot = Enumerable.FirstOrDefault<QuoteSnapshot>((IEnumerable<QuoteSnapshot>) QuaberixContext.QuoteAdapter.GetKeyboradWizard(this.currentETFCodeInfo.FundCode, 20, (IList<string>) marketCodes, (IList<string>) null));
        if (snapshot == null)
        {
          // When no quote is found, the error is shown and the quote fields are cleared so no
          // stale code stays selected.
          MessageBox.Error(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(128898), (object) this.currentETFCodeInfo.FundCode), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
          this.QuoteCode = (QuoteCode) null;
          this.StockCode = string.Empty;
        }
        else
        {
          this.QuoteCode = new QuoteCode()
          {
            ProdCode = snapshot.ProdCode,
            MarketCode = snapshot.MarketCode
          };
          this.StockCode = snapshot.ProdCode;
          await this.lWKuQRseSe();
        }
      }
    }


        // From ETFTrendViewModel.ClearProcesses.cs: AutoPurchase.
        /// <summary>
        /// 申购自动化
        /// </summary>
        private void AutoPurchase()
        {
            if (currentETFCodeInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("MSG_NO_ETF_INFO", "CAPTION_ERROR");
                return;
            }
            // The button text doubles as the start or stop state. "申购自动化" means idle and
            // "AUTO_STOP" means running.
            if (AutoPurchaseButtonContent == "申购自动化")
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_START_AUTO_PURCHASE", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
                {
                    return;
                }
                if (TradeNoInfo.TradeNoKey == "申购")
                {
                    // Component infos are changed under keySyncAdd so the status update does not
                    // interleave with other access to the same components.
                    lock (keySyncAdd)
                    {
                        if (!ComponentInfos.Any(item => item.IsChecked))
                        {
                            Bribebex.WPF.Core.MessageBox.Error("MSG_NO_COMPONENT_CHECKED", "CAPTION_ERROR");
                            return;
                        }
                        ComponentInfos.ToList().ForEach(item => item.Status = "申购");
                    }
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (BuyBasketAndPurchaseButtonContent == "AUTO_STOP")
                {
                    Bribebex.WPF.Core.MessageBox.Error("MSG_BUY_BASKET_RUNNING", "CAPTION_ERROR");
                    return;
                }
                // The current key here is a run number, because the "申购" tab was handled above.
                // Each status below picks how the automated purchase continues for that run.
                ETFProcessInfo processInfo = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo;
                if (processInfo.Status == "STATUS_1")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    lock (keySyncAdd)
                    {
                        List<ETFComponentInfo> componentInfos = ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.ToList();
                        componentInfos.ForEach(item => item.Status = "申购");
                        ComponentInfos = QUABERIX.Core.Ex.GoObservableCollection(SortComponentInfos(componentInfos));
                    }
                    // With no component checked there is nothing to buy, so the run goes straight
                    // to withdrawal and only its trade type is recorded.
                    if (ComponentInfos.Any(item => item.IsChecked))
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    // Start the withdrawal timer only once. Its counter and flag are reset first
                    // so a new cycle begins from zero.
                    if (!isAutoWithdrawing)
                    {
                        autoWithdrawTickCount = 0;
                        isWithdrawTurn = true;
                        isAutoWithdrawing = true;
                        autoTradeTimer.Start();
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
                if (processInfo.Status == "STATUS_2")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (processInfo.Status == "STATUS_3")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    // Automated trading restarts only when the redemption entrust did not succeed.
                    // Otherwise only the trade type is recorded.
                    if (!ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.RedemptionEntrustIsSuccess)
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
                if (processInfo.Status == "STATUS_4")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                if (processInfo.Status == "STATUS_5")
                {
                    AutoPurchaseButtonContent = "AUTO_STOP";
                    // Trading restarts only when there is a positive ETF unit to create.
                    if (ETFUnit > 0)
                    {
                        StartAutoTrade(TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType = "申购";
                    return;
                }
            }
            else if (AutoPurchaseButtonContent == "AUTO_STOP")
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("MSG_CONFIRM_STOP_AUTO_PURCHASE", "CAPTION_CONFIRM") != MessageBoxResult.Yes)
                {
                    return;
                }
                AutoPurchaseButtonContent = "申购自动化";
                isAutoWithdrawing = false;
                autoTradeTimer.Stop();
            }
        }


        // From ETFTrendViewModel.ClearProcesses.cs: Clear.
        /// <summary>
        /// 清除
        /// </summary>
        private void Clear()
        {
            // Stop the timer before clearing the ETF fields so that no tick runs against the
            // cleared data.
            dispatcherTimer.Stop();
            ETFQuoteCode = null;
            currentETFCodeInfo = null;
            ProcessStatus = TradeNoInfo.TradeNoKey;
            ChangeRunScriptStatus();
            MonitorInfos = new ObservableCollection<ETFMonitorInfo>();
            ComponentInfos = new ObservableCollection<ETFComponentInfo>();
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }


        // From ETFTrendViewModel.ClearProcesses.cs: QueryDetails.
        /// <summary>
        /// 查询详细信息
        /// </summary>
        private void QueryDetails()
        {
            if (!IsETFCodeValid())
            {
                return;
            }
            InitEtfCodeInfos();
            if (TradeNoInfo == null)
            {
                return;
            }
            // Details are queried only on the "申购" and "赎回" tabs, not on numbered run tabs.
            if (TradeNoInfo.TradeNoKey != "申购" && TradeNoInfo.TradeNoKey != "赎回")
            {
                return;
            }
            IsComponentCheckedAll = true;
            // Totals and the monitor are reset before the new query, so values from the previous
            // ETF are not added to it.
            EstimateBalance = 0;
            ETFDealAmount = 0;
            ETFWaitAmount = 0;
            monitorInfo = new ETFMonitorInfo();
            QueryEtfDetails(currentETFCodeInfo);
            LoadEntrusts(currentETFCodeInfo);
            if (IsPosition)
            {
                SwitchETFComponentTabItems(true);
            }
            RefreshComponentStocksTabItem();
        }


        // From ETFTrendViewModel.ClearProcesses.cs: SetActualPrice.
        /// <summary>
        /// 设置实际价格
        /// </summary>
        /// <param name="priceLevel">价格层次</param>
        private void SetActualPrice(String priceLevel)
        {
            if (ComponentInfos == null)
            {
                return;
            }
            foreach (ETFComponentInfo componentInfo in ComponentInfos)
            {
                QuoteSnapshot componentQuote = FastQuotes.FirstOrDefault(item => item.Code == componentInfo.ComponentCode);
                ETFComponentCodeHandicapInfo handicapInfo = FwD9gd7KGY.GetHandicapInfo(componentQuote, priceLevel, 0);
                componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
                // HandicapAmount is scaled by 100, so 35 becomes 3500.
                componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100L;
                if (componentInfo.Status == "申购")
                {
                    // Weight of the component in the basket, as a percent. For example, unit 1000,
                    // price 10, IOPV 2 and ETFUnit 1000000 give 10000 / 2000000 * 100 = 0.5. When
                    // IOPV is 0 the weight is 0 rather than a division by zero.
                    componentInfo.MarketValue = IOPV == 0 ? 0 : componentInfo.ComponentUnit * componentInfo.ComponentPrice / (IOPV * ETFUnit) * 100;
                }
            }
        }


        // From ETFTrendViewModel.ClearProcesses.cs: SubscripeTradingComplete.
        /// <summary>
        /// 订阅交易完成
        /// </summary>
        private void SubscripeTradingComplete()
        {
            // The subscription runs off the calling thread. ContinueWith without options also runs
            // the completion handler when the task faults or is cancelled.
            System.Threading.Tasks.Task.Run(() => SubscripeTradingCompleteAsync()).ContinueWith(task => OnSubscripeTradingCompleted(task));
        }


        // From ETFTrendViewModel.ClearProcesses.cs: TradeNoChanged.
        /// <summary>
        /// 交易编号变更
        /// </summary>
        private void TradeNoChanged()
        {
            if (TradeNoInfo == null)
            {
                return;
            }
            // Switching tabs resets every automation button to idle and stops withdrawal, so state
            // from the previous run does not carry over.
            AutoPurchaseButtonContent = "申购自动化";
            AutoRedeemButtonContent = "赎回自动化";
            BuyBasketAndPurchaseButtonContent = "买篮子申购";
            BuyETFAndRedeemButtonContent = "买ETF赎回";
            isAutoWithdrawing = false;
            autoTradeTimer.Stop();
            TipContent = String.Empty;
            if (TradeNoInfo.TradeNoKey == "申购" || TradeNoInfo.TradeNoKey == "赎回")
            {
                ProcessStatus = TradeNoInfo.TradeNoKey;
                ChangeRunScriptStatus();
                EntrustInfos = new ObservableCollection<EntrustQryResponse>();
                if (!IsETFCodeValid())
                {
                    if (ETFCodeInfos == null || ETFCodeInfos.Count == 0)
                    {
                        return;
                    }
                    // With no valid code, the first available ETF is used. With no ETFs listed
                    // there is nothing to query.
                    ETFCode = ETFCodeInfos.First().FundCode;
                }
                InitEtfCodeInfos();
                if (currentETFCodeInfo != null)
                {
                    QueryEtfDetails(currentETFCodeInfo);
                    LoadEntrusts(currentETFCodeInfo);
                }
                if (IsPosition)
                {
                    SwitchETFComponentTabItems(true);
                }
            }
            else
            {
                // Tab keys other than "申购" and "赎回" are run numbers, so int.Parse throws on any
                // other text.
                SwitchETFComponentTabItems(int.Parse(TradeNoInfo.TradeNoKey));
            }
        }

    }
}
