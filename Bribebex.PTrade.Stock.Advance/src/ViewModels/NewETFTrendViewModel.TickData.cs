/*
 * Handles incoming quote snapshots for ETF component securities and the periodic refresh of trade
 * progress. SetTickData writes each quote into every component record that holds that security.
 * For each affected ETF it takes out the component's old contribution to the cost or replacement
 * balances and adds the new one, then recomputes buy and sell IOPV and the premium and discount
 * profit; this can set off the one-shot monitor alert. The tick timer handler first rebuilds the
 * process list with buy and sell totals summed from entrusts. It then refreshes either the
 * new-trade view or the selected existing trade, which reads those fresh totals, so the order of
 * those calls matters. Display collections are replaced as a whole rather than changed in place.
 */
using Bribebex.PTrade.Algorithm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 处理行情数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTickData(QuoteSnapshot quote)
        {
            // The key pairs the product code with the exchange type derived from the market code,
            // so one code listed on two exchanges gives two separate keys.
            var ckey = new ETFTrendCodeKey(quote.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quote.MarketCode));
            // First target: the component list of the ETF currently on screen. Only quote-derived
            // fields are refreshed here; no ETF balances are adjusted for this dictionary.
            if (ETFComponentCodesDictionary.TryGetValue(ckey, out var ci))
            {
                ci.Snapshot = quote;
                ci.ComponentLastPrice = (double)quote.LastPrice;
                ci.ChangePct = quote.ChangePct;
                ci.ComponentBuyPrice = GetCodeHandicap(quote, BuyComponentPriceType).HandicapPrice;
                ci.ComponentSellPrice = GetCodeHandicap(quote, SellComponentPriceType).HandicapPrice;
                ci.Status = GetEntrustStatus(quote);
                // The handicap prices are computed after Snapshot and the component buy and sell
                // prices are assigned, so they must stay below those assignments to see the new
                // quote.
                ci.BuyHandicapPrice = GetComponentCodeHandicapPrice(ci, '1', BuyComponentPriceType);
                ci.SellHandicapPrice = GetComponentCodeHandicapPrice(ci, '2', SellComponentPriceType);
                ci.PreClose = (double)quote.PreClose;
                ci.ComponentTradeStatus = quote.TradeStatus.ToString();
            }
            // Second target: when an existing trade is being viewed, the selected trade's own
            // component copy gets the same field refresh, so its progress view shows current
            // prices.
            if (!IsNewTrade)
            {
                var processTradeNo = this.SelectProcessTradeNo;
                if (this.TradeNoInfosDictionary.TryGetValue(processTradeNo, out var tradeInfo))
                {
                    if (tradeInfo.ComponentCodesDictionary.TryGetValue(ckey, out var componentInfo))
                    {
                        componentInfo.Snapshot = quote;
                        componentInfo.ComponentLastPrice = (double)quote.LastPrice;
                        componentInfo.ChangePct = quote.ChangePct;
                        componentInfo.ComponentBuyPrice = GetCodeHandicap(quote, BuyComponentPriceType).HandicapPrice;
                        componentInfo.ComponentSellPrice = GetCodeHandicap(quote, SellComponentPriceType).HandicapPrice;
                        componentInfo.Status = GetEntrustStatus(quote);
                        componentInfo.BuyHandicapPrice = GetComponentCodeHandicapPrice(componentInfo, '1', BuyComponentPriceType);
                        componentInfo.SellHandicapPrice = GetComponentCodeHandicapPrice(componentInfo, '2', SellComponentPriceType);
                        componentInfo.PreClose = (double)quote.PreClose;
                        componentInfo.ComponentTradeStatus = quote.TradeStatus.ToString();
                    }
                }
            }
            // Third target: every ETF source that lists this component. Keys are copied to an
            // array first so the loop does not enumerate the dictionary directly while entries are
            // being worked on.
            var keys = CodeSourceDictionary.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                var etfInfo = CodeSourceDictionary[keys[i]].ETFCodeInfo;
                if (CodeSourceDictionary[keys[i]].ETFComponentCodesDictionary.TryGetValue(ckey, out var componentInfo))
                {
                    // Components with replace flag '2', '4' or '6' are skipped entirely in this
                    // loop: neither their fields nor the ETF balances change.
                    if (componentInfo.ReplaceFlag == '2' || componentInfo.ReplaceFlag == '4' || componentInfo.ReplaceFlag == '6') continue;
                    // Reference price falls back from last price to the previous close of the
                    // stored snapshot, then to 0. At this point the snapshot is still the previous
                    // quote, so this is the old price the balances were built from.
                    double oldRefPrice = componentInfo.ComponentLastPrice != 0 ? componentInfo.ComponentLastPrice : (double)(componentInfo.Snapshot?.PreClose ?? 0);
                    // Old handicap prices are captured before the fields are overwritten below;
                    // the subtraction must use exactly the prices that were added on the previous
                    // tick, or the running totals drift.
                    var oldBuyPrice = componentInfo.BuyHandicapPrice;
                    var oldSellPrice = componentInfo.SellHandicapPrice;
                    // Cross-market components with flag '1' count toward the replacement balances
                    // at unit times reference price rather than toward the cost balances. The same
                    // condition is tested again after the update; ReplaceFlag and ComponentMarket
                    // are not changed in between, so the removal and the addition always hit the
                    // same bucket.
                    if (componentInfo.ComponentMarket != etfInfo.ExchangeType && componentInfo.ReplaceFlag == '1')
                    {
                        etfInfo.BuyReplaceBalance -= (componentInfo.ComponentUnit * oldRefPrice);
                        etfInfo.SellReplaceBalance -= (componentInfo.ComponentUnit * oldRefPrice);
                    }
                    else if (componentInfo.ReplaceFlag == '3' || componentInfo.ReplaceFlag == '5')
                    {
                        // Flags '3' and '5' use the fixed ReplaceBalance when it is positive; only
                        // when it is 0 or less does the value move with the price (unit times
                        // reference price).
                        var oldReplaceValue = componentInfo.ReplaceBalance > 0 ? componentInfo.ReplaceBalance : componentInfo.ComponentUnit * oldRefPrice;
                        etfInfo.BuyReplaceBalance -= oldReplaceValue;
                        etfInfo.SellReplaceBalance -= oldReplaceValue;
                    }
                    else
                    {
                        // Default case: the buy side uses the buy handicap price and the sell side
                        // the sell handicap price. Example: unit 100, old buy price 10.00, new
                        // 10.05 gives minus 1000 here and plus 1005 below, a net change of plus 5.
                        etfInfo.BuyCostBalance -= (componentInfo.ComponentUnit * oldBuyPrice);
                        etfInfo.SellCostBalance -= (componentInfo.ComponentUnit * oldSellPrice);
                    }
                    componentInfo.Snapshot = quote;
                    componentInfo.ComponentLastPrice = (double)quote.LastPrice;
                    componentInfo.ChangePct = quote.ChangePct;
                    componentInfo.ComponentBuyPrice = GetCodeHandicap(quote, BuyComponentPriceType).HandicapPrice;
                    componentInfo.ComponentSellPrice = GetCodeHandicap(quote, SellComponentPriceType).HandicapPrice;
                    componentInfo.Status = GetEntrustStatus(quote);
                    componentInfo.BuyHandicapPrice = GetComponentCodeHandicapPrice(componentInfo, '1', BuyComponentPriceType);
                    componentInfo.SellHandicapPrice = GetComponentCodeHandicapPrice(componentInfo, '2', SellComponentPriceType);
                    componentInfo.PreClose = (double)quote.PreClose;
                    componentInfo.ComponentTradeStatus = quote.TradeStatus.ToString();
                    // Now Snapshot is the new quote, so the fallback is the new quote's previous
                    // close when its last price is 0.
                    var newRefPrice = componentInfo.ComponentLastPrice != 0 ? componentInfo.ComponentLastPrice : (double)(componentInfo.Snapshot?.PreClose ?? 0);
                    if (componentInfo.ComponentMarket != etfInfo.ExchangeType && componentInfo.ReplaceFlag == '1')
                    {
                        etfInfo.BuyReplaceBalance += (componentInfo.ComponentUnit * newRefPrice);
                        etfInfo.SellReplaceBalance += (componentInfo.ComponentUnit * newRefPrice);
                    }
                    else if (componentInfo.ReplaceFlag == '3' || componentInfo.ReplaceFlag == '5')
                    {
                        var newReplaceValue = componentInfo.ReplaceBalance > 0 ? componentInfo.ReplaceBalance : componentInfo.ComponentUnit * newRefPrice;
                        etfInfo.BuyReplaceBalance += newReplaceValue;
                        etfInfo.SellReplaceBalance += newReplaceValue;
                    }
                    else
                    {
                        etfInfo.BuyCostBalance += (componentInfo.ComponentUnit * componentInfo.BuyHandicapPrice);
                        etfInfo.SellCostBalance += (componentInfo.ComponentUnit * componentInfo.SellHandicapPrice);
                    }
                    // IOPV per unit = (cost + replacement + cash) / ReportUnit. Example: 900000 +
                    // 50000 + 50000 over 100000 gives 10.0; with PremiumSell 10.02 the premium
                    // profit is 0.02 × 100000 = 2000.
                    etfInfo.BuyIOPV = (etfInfo.BuyCostBalance + etfInfo.BuyReplaceBalance + etfInfo.CashBalance) / etfInfo.ReportUnit;
                    etfInfo.PremiumProfit = (etfInfo.PremiumSell - etfInfo.BuyIOPV) * etfInfo.ReportUnit;
                    // Discount profit mirrors the premium case on the sell side: (SellIOPV −
                    // DiscountBuy) × ReportUnit.
                    etfInfo.SellIOPV = (etfInfo.SellCostBalance + etfInfo.SellReplaceBalance + etfInfo.CashBalance) / etfInfo.ReportUnit;
                    etfInfo.DiscountProfit = (etfInfo.SellIOPV - etfInfo.DiscountBuy) * etfInfo.ReportUnit;
                    ///  更新期权信息
                    var etfKey = new ETFTrendCodeKey(etfInfo.FundCode, etfInfo.ExchangeType);
                    // Option profits and the monitor check are only updated for ETFs that have an
                    // entry in ETFOptionDictionary; the others get new IOPV values but no monitor
                    // evaluation.
                    if (ETFOptionDictionary.TryGetValue(etfKey, out var option))
                    {
                        option.PremiumProfit = etfInfo.PremiumProfit;
                        option.DiscountProfit = etfInfo.DiscountProfit;
                        ExecuteETFMonitorCalculate(etfInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 执行ETF监控计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteETFMonitorCalculate(ETFTrendETFCodeInfo etfInfo)
        {
            // Evaluation stops unless monitoring is enabled, the alert has not fired yet, and the
            // ETF matches the configured monitor code and exchange. isMonitorTriggered works as a
            // latch: this method sets it but never clears it.
            if (!this.ETF_TradeSettingInfo.IsMonitor)
            {
                return;
            }
            if (this.isMonitorTriggered)
            {
                return;
            }
            if (!ETF_TradeSettingInfo.IsMonitor)
            {
                return;
            }
            if (etfInfo.FundCode != ETF_TradeSettingInfo.MonitorETFCode ||
                etfInfo.ExchangeType != ETF_TradeSettingInfo.MonitorETFExchangeType)
            {
                return;
            }
            // isTrigger stays false for an unknown operator, or when MonitorTypeKey matches
            // neither of the two type keys compared below.
            bool isTrigger = false;
            switch (ETF_TradeSettingInfo.MonitorTriggerOperator)
            {
                case TriggerOperator.Great:
                    // One type key compares PremiumProfit and the other compares DiscountProfit
                    // against MonitorValue, using the Double* comparison extensions instead of raw
                    // operators.
                    if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722))
                    {
                        isTrigger = etfInfo.PremiumProfit.DoubleGreaterThan(ETF_TradeSettingInfo.MonitorValue);
                    }
                    else if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72740))
                    {
                        isTrigger = etfInfo.DiscountProfit.DoubleGreaterThan(ETF_TradeSettingInfo.MonitorValue);
                    }
                    break;
                case TriggerOperator.GreatEqual:
                    if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722))
                    {
                        isTrigger = etfInfo.PremiumProfit.DoubleGreaterThanEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    else if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72740))
                    {
                        isTrigger = etfInfo.DiscountProfit.DoubleGreaterThanEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    break;
                case TriggerOperator.Less:
                    if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722))
                    {
                        isTrigger = etfInfo.PremiumProfit.DoubleLessThan(ETF_TradeSettingInfo.MonitorValue);
                    }
                    else if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72740))
                    {
                        isTrigger = etfInfo.DiscountProfit.DoubleLessThan(ETF_TradeSettingInfo.MonitorValue);
                    }
                    break;
                case TriggerOperator.LessEqual:
                    if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722))
                    {
                        isTrigger = etfInfo.PremiumProfit.DoubleLessThanEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    else if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72740))
                    {
                        isTrigger = etfInfo.DiscountProfit.DoubleLessThanEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    break;
                case TriggerOperator.Equal:
                    if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722))
                    {
                        isTrigger = etfInfo.PremiumProfit.DoubleEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    else if (ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72740))
                    {
                        isTrigger = etfInfo.DiscountProfit.DoubleEquals(ETF_TradeSettingInfo.MonitorValue);
                    }
                    break;
                default:
                    break;
            }
            if (isTrigger)
            {
                // The latch is set before the message is built and shown, so quotes that arrive
                // while the message box is open do not evaluate the condition again.
                this.isMonitorTriggered = true;
                // Format arguments in order: monitored code, a label picked by type key, the
                // profit value that was compared, the operator's description text, and the
                // threshold.
                var msg = String.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73636), ETF_TradeSettingInfo.MonitorETFCode, ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722) ? dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49602) : dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49610), ETF_TradeSettingInfo.MonitorTypeKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(72722) ? etfInfo.PremiumProfit : etfInfo.DiscountProfit, ETF_TradeSettingInfo.MonitorTriggerOperator.GetDescription(), ETF_TradeSettingInfo.MonitorValue);
                // There is one entry per initDate. A later trigger overwrites the earlier
                // message and does not add a new entry.
                if (!TradeNoETFProcessInfosDictionary.ContainsKey(initDate))
                {
                    TradeNoETFProcessInfosDictionary.Add(initDate, new ETFTrendMonitorInfo() { IsTriggered = true, TriggerInfo = msg });
                }
                else
                {
                    TradeNoETFProcessInfosDictionary[initDate].IsTriggered = true;
                    TradeNoETFProcessInfosDictionary[initDate].TriggerInfo = msg;
                }
                // The alert is both logged and shown to the user in a message box.
                LogHelper.LogInfo(msg, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73706));
                MessageBox.Info(msg, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73724));
            }
        }
        /// <summary>
        /// 重置定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tickTimerReset()
        {
            // The timer is started only if it is not already running, so calling this again while
            // it is enabled has no effect.
            if (!tickTimer.Enabled)
            {
                tickTimer.Start();
            }
        }
        /// <summary>
        /// 定时计时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped before the refresh work begins, and the finally block restarts
            // it, so a refresh that throws still schedules the next one.
            tickTimer.Stop();
            try
            {
                // This must run first: it writes fresh BuyBalance and SellBalance into each stored
                // process info, which UpdateExistTradeProcess then copies to the estimate fields.
                InitTradeProcessCollection();
                if (IsNewTrade)
                    UpdateNewTradeProcess(ETFComponentCodesDictionary);
                else
                    UpdateExistTradeProcess(ETFComponentCodesDictionary);
                CalculateOperationButton(false);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed so the timer keeps running.
                LogHelper.LogException(exception);
            }
            finally
            {
                tickTimerReset();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateNewTradeProcess(Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> componentDict)
        {
            // Both totals start at 0 each tick, so an empty component dictionary leaves both
            // estimate balances at 0.
            double buyBalance = 0, sellBalance = 0;
            //  查询成份券持仓信息
            var positionDict = GetETFComponentPosition();
            // The ETF's own available amount is refreshed only when an ETF with a code is selected
            // and a position is found; otherwise the previous value stays.
            if (SelectedETFCodeInfo != null && !String.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                var key = new ETFTrendCodeKey(SelectedETFCodeInfo.FundCode, SelectedETFCodeInfo.ExchangeType);
                if(positionDict.TryGetValue(key,out var position))
                {
                    ETFEnableAmount = position.EnableAmount;
                }
            }
            var ckeys = componentDict.Keys.ToArray();
            for (int i = 0; i < ckeys.Length; i++)
            {
                var componentInfo = componentDict[ckeys[i]];
                // Components with no position entry keep their previous EnableAmount and
                // HoldAmount.
                if (positionDict.TryGetValue(ckeys[i], out var position))
                {
                    componentInfo.EnableAmount = position.EnableAmount;
                    componentInfo.HoldAmount = position.CurrentAmount;
                }
                // The entrust amount is recalculated for every component whose status differs from
                // one fixed status key; replace components get 0 because they are not bought or
                // sold directly.
                if (componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
                {
                    componentInfo.EntrustAmount = componentInfo.IsReplace ? 0 : CalculateComponentCodeEntrustAmount(componentInfo);
                }
                // '1' sums the buy side and '2' the sell side of each component's replacement
                // value.
                buyBalance += CalculateComponentReplaceBalance(componentInfo, '1');
                sellBalance += CalculateComponentReplaceBalance(componentInfo, '2');
            }
            BuyComponentEstimateBalance = buyBalance;
            SellComponentEstimateBalance = sellBalance;
            // The display list is rebuilt only after all components are updated, so the UI
            // receives one complete snapshot.
            RefreshComponentCodeCollection();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateExistTradeProcess(Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> componentDict)
        {
            var processTradeNo = this.SelectProcessTradeNo;
            // If the selected trade number is not in the dictionary, nothing on screen changes
            // this tick.
            if (TradeNoInfosDictionary.TryGetValue(processTradeNo, out var tradeInfo))
            {
                var pracInfo = tradeInfo.ProcessInfo;
                var pracComponentDict = tradeInfo.ComponentCodesDictionary;
                var pramInfo = tradeInfo.TradePramInfo;
                var positionDict = GetETFComponentPosition();
                var key = new ETFTrendCodeKey(pracInfo.ETFCode, pracInfo.ExchangeType);
                if (positionDict.TryGetValue(key, out var position))
                {
                    // The ETF available amount is only taken when the process's ETF is also the
                    // ETF selected on screen, so another ETF's position never shows up.
                    if (SelectedETFCodeInfo != null && SelectedETFCodeInfo.FundCode == pracInfo.ETFCode && SelectedETFCodeInfo.ExchangeType == pracInfo.ExchangeType)
                    {
                        ETFEnableAmount = position.EnableAmount;
                    }
                }
                var ckeys = pracComponentDict.Keys.ToArray();
                for (int i = 0; i < ckeys.Length; i++)
                {
                    var componentInfo = pracComponentDict[ckeys[i]];
                    // Progress fields are copied from the trade's stored component copy into the
                    // live display dictionary; components the display does not contain are
                    // ignored.
                    if(componentDict.TryGetValue(ckeys[i],out var ci))
                    {
                        ci.EntrustAmount = componentInfo.EntrustAmount;
                        ci.WaitAmount = componentInfo.WaitAmount;
                        ci.DealAmount = componentInfo.DealAmount;
                        ci.Schedule = componentInfo.Schedule;
                        ci.IsComplete = componentInfo.IsComplete;
                        
                        if (positionDict.TryGetValue(ckeys[i], out var position1))
                        {
                            ci.EnableAmount = position1.EnableAmount;
                            ci.HoldAmount = position1.CurrentAmount;
                        }
                    }
                }
                RefreshComponentCodeCollection();
                //  进程信息
                BuyComponentEstimateBalance = pracInfo.BuyBalance;
                SellComponentEstimateBalance = pracInfo.SellBalance;
                ETFEntrustAmount = pramInfo.ETFEntrustAmount;
                ETFWaitAmount = pramInfo.ETFWaitAmount;
                ETFDealAmount = pramInfo.ETFDealAmount;
                ETFSchedule = pramInfo.ETFSchedule;
                IsETFComplete = pramInfo.IsETFComplete;
                // Passing false keeps the user's selected entrust instead of clearing it on every
                // tick.
                RefreshEntrustNoCollection(processTradeNo, false);
                // The tip text is cleared when the process has no error, so an old error message
                // does not stay on screen.
                ProcessTipInfo = pracInfo.HasError ? dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56974) : string.Empty;
            }
        }
        /// <summary>
        /// 刷新成份券代码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshComponentCodeCollection()
        {
            // The new collection is built and assigned through the UI thread asynchronously; the
            // dictionary values are read when the delegate runs, not when it is queued.
            Execute.OnUIThreadAsync(() =>
            {
                ComponentCodeInfos = new ObservableCollection<ETFTrendComponentCodeInfo>(ETFComponentCodesDictionary.Values);
            });
        }
        /// <summary>
        /// 成交检查定时计时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void DealCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each timer tick re-queries entrust information from the trade data.
            await SecuUser.TradeData.QueryEntrustInfo();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTradeCollection()
        {
            // Resets the view to a blank new trade: trade number 0, component entrust unit 1,
            // ratio 100.
            this.IsNewTrade = true;
            this.SelectProcessTradeNo = 0;
            this.ETFComponentEntrustUnit = 1;
            this.EntrustRatio = 100;
            this.IsPosition = false;
            // Settings, monitor and process info are loaded before the component dictionary and
            // entrust list are replaced with empty ones.
            ProcessSettingInfo();
            ProcessMonitorInfo();
            LoadProcessInfo();
            this.ETFComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
            this.EntrustNoInfos = new ObservableCollection<EntrustQryResponse>();
            this.IsAutoWithdrawing = false;
            // Only the deal check timer is stopped here; the tick timer is left as it is.
            this.dealCheckTimer.Stop();
            this.ProcessTipInfo = String.Empty;
            this.ProcessStatus = TradeTypeSelected.TradeNoKey;
        }
        /// <summary>
        /// 初始化交易进度信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTradeProcessCollection()
        {
            // The outer loop writes BuyBalance and SellBalance into the stored process info
            // objects themselves, not into copies.
            var processs = new List<ETFTrendProcessInfo>();
            var processTradeNos = this.TradeNoInfosDictionary.Keys.ToArray();
            for (int i = 0; i < processTradeNos.Length; i++)
            {
                var processInfo = TradeNoInfosDictionary[processTradeNos[i]].ProcessInfo;
                double buy = 0, sell = 0;
                var entrustNos = TradeNoInfosDictionary[processTradeNos[i]].EntrustInfosDictionary.Keys.ToArray();
                foreach (var entrustNo in entrustNos)
                {
                    // Entrusts missing from the trade data's EntrustDictionary add nothing to
                    // either total.
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo.EntrustNo, out var entrustInfo))
                    {
                        // Only entrusts whose EntrustProp equals one fixed property key are
                        // counted. EntrustBS '1' counts as buy and any other value as sell.
                        // Example: buys of 5000 and 3000 and a sell of 2000 give BuyBalance 8000
                        // and SellBalance 2000.
                        if (entrustInfo.EntrustProp == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488))
                        {
                            if (entrustInfo.EntrustBS == '1')
                            {
                                buy += entrustInfo.BusinessBalance;
                            }
                            else
                            {
                                sell += entrustInfo.BusinessBalance;
                            }
                        }
                    }
                }
                processInfo.BuyBalance = buy;
                processInfo.SellBalance = sell;
                // When OnlyShowUnCompleteProcess is set, processes whose status equals one fixed
                // status key are left out of the list.
                if (OnlyShowUnCompleteProcess)
                {
                    if (processInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49806))
                    {
                        processs.Add(processInfo);
                    }
                }
                else
                {
                    processs.Add(processInfo);
                }
            }
            var cloneProcess = new List<ETFTrendProcessInfo>();
            for (int i = 0; i < processs.Count; i++)
            {
                // The view gets deep copies, so the displayed items do not share instances with
                // the process info held in TradeNoInfosDictionary.
                var item = DataHelper.DeepCopy(processs[i]);
                cloneProcess.Add(item);
            }
            ETFProcessInfos = new ObservableCollection<ETFTrendProcessInfo>(cloneProcess);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshEntrustNoCollection(int processTradeNo, bool IsSetSelectEntrustNo = true)
        {
            // If the trade number is not found, EntrustNoInfos keeps its previous contents.
            if (TradeNoInfosDictionary.TryGetValue(processTradeNo, out var tradeInfo))
            {
                List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
                var entrustNos = tradeInfo.EntrustInfosDictionary.Keys.ToArray();
                foreach (var entrustNo in entrustNos)
                {
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo.EntrustNo, out var entrustInfo))
                    {
                        var entrustStatus = SelectedEntrustStatus;
                        // One filter key accepts every entrust; each of the other three accepts an
                        // entrust only when its status character appears in a fixed set of status
                        // characters. Any other filter value gives an empty list.
                        if (entrustStatus == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73374))
                        {
                            entrustInfos.Add(entrustInfo);
                        }
                        else if (entrustStatus == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73740))
                        {
                            if (dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73782).Contains((entrustInfo.EntrustStatus)))
                            {
                                entrustInfos.Add(entrustInfo);
                            }
                        }
                        else if (entrustStatus == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73752))
                        {
                            if (dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73794).Contains((entrustInfo.EntrustStatus)))
                            {
                                entrustInfos.Add(entrustInfo);
                            }
                        }
                        else if (entrustStatus == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(73770))
                        {
                            if (dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(46086).Contains(entrustInfo.EntrustStatus))
                            {
                                entrustInfos.Add(entrustInfo);
                            }
                        }
                    }
                }
                // With the flag true the selection is cleared first, so OldEntrustNoInfo ends up
                // null.
                if (IsSetSelectEntrustNo)
                    this.EntrustNoInfo = null;
                this.OldEntrustNoInfo = this.EntrustNoInfo;
                if (this.OldEntrustNoInfo != null)
                {
                    // The previous selection is matched by EntrustNo to the instance in the new
                    // list; it becomes null if the current filter excluded that entrust.
                    this.OldEntrustNoInfo = entrustInfos.FirstOrDefault(t => t.EntrustNo == this.OldEntrustNoInfo.EntrustNo);
                }
                // The collection is replaced as a whole after OldEntrustNoInfo has been resolved
                // against the new items.
                EntrustNoInfos = new ObservableCollection<EntrustQryResponse>(entrustInfos);
            }
        }
    }

}
