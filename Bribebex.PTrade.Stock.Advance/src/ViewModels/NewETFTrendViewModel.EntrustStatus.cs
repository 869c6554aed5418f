/*
 * Turns entrust responses and quote snapshots into progress on ETF trend trades, each trade looked
 * up by trade number in TradeNoInfosDictionary. Component entrusts and ETF entrusts are handled
 * the same way: the response is recorded, every entrust number tied to the code is summed again
 * from SecuUser.TradeData.EntrustDictionary, and the totals set the amounts, the progress ratio
 * and the completion flag. The status and trade type then pick at most one step forward for the
 * process, which may start or stop WithdrawTimer or call PTradeTrading to run the next leg.
 * Withdraw entrusts take a separate path that marks the process withdrawn and shows a tip. Reads
 * of the entrust dictionary are taken under _etfOptionSelectItem_LOCKER and amount writes under
 * _componentDictionary_LOCKER. Quote snapshots go either to ETF pricing and premium/discount
 * profit or to tick data.
 */
using System;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// Handles an entrust on a component stock of trade tradeNo and does nothing unless both
        /// the trade and the code (stock code plus exchange type) are known. Amounts are totalled
        /// again from every entrust on the component, not added from this one event, so repeated or
        /// out-of-order responses settle to the same figures. After the totals are written,
        /// completion is checked across all components, and the process status moves on according
        /// to its current status and trade type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEntrustStatusEvent(int tradeNo, EntrustQryResponse entrust)
        {
            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> dictionary = tradeInfo.ComponentCodesDictionary;
                ETFTrendProcessInfo processInfo = tradeInfo.ProcessInfo;
                ETFTrendCodeKey entrustKey = new ETFTrendCodeKey(entrust.StockCode, entrust.ExchangeType);
                ETFTrendComponentCodeInfo componentCodeInfo;
                if (dictionary.TryGetValue(entrustKey, out componentCodeInfo))
                {
                    // Runs before any filter, so the response is stored in the trade's own entrust
                    // map even when nothing else changes.
                    this.ProcessEntrustKeyEvent(tradeInfo.EntrustInfosDictionary, entrust);
                    ETFTrendEntrustKey etfTrendEntrustKey = new ETFTrendEntrustKey(entrust.EntrustNo, entrust.ExchangeType);
                    // The Contains check keeps the list free of duplicates, so each entrust is
                    // counted once in the sums below; the search is linear in the list length.
                    if (!componentCodeInfo.ComponentEntrustNos.Contains(etfTrendEntrustKey))
                    {
                        componentCodeInfo.ComponentEntrustNos.Add(etfTrendEntrustKey);
                    }
                    int invalidAmount = 0;
                    int dealAmount = 0;
                    for (int i = 0; i < componentCodeInfo.ComponentEntrustNos.Count; i++)
                    {
                        ETFTrendEntrustKey tempETFEntrustKey = componentCodeInfo.ComponentEntrustNos[i];
                        // The shared entrust dictionary is read under _etfOptionSelectItem_LOCKER, one key at a
                        // time. The lock is released between entrusts, so other updates may happen
                        // in the middle of this sum.
                        lock (this._etfOptionSelectItem_LOCKER)
                        {
                            EntrustQryResponse tempEntrust;
                            // The lookup uses the entrust number alone, and the exchange-type part
                            // of the key is not used. An entrust not yet in the dictionary adds
                            // nothing to either sum.
                            if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(tempETFEntrustKey.EntrustNo, out tempEntrust))
                            {
                                // An entrust whose status is '9' adds nothing to invalidAmount,
                                // yet its BusinessAmount still counts toward dealAmount.
                                if (tempEntrust.EntrustStatus != '9')
                                {
                                    invalidAmount += tempEntrust.EntrustAmount - tempEntrust.WithdrawAmount;
                                }
                                dealAmount += tempEntrust.BusinessAmount;
                            }
                        }
                    }
                    double schedule;
                    // The amount fields are written together under _componentDictionary_LOCKER, so readers never
                    // see DealAmount updated without the matching WaitAmount and EntrustAmount.
                    lock (this._componentDictionary_LOCKER)
                    {
                        // With CalculateEntrustAmount 1000 and one entrust of 600 with 100
                        // withdrawn and 300 dealt: invalidAmount 500, local waitAmount 500,
                        // DealAmount 300, WaitAmount 1000-500-300 = 200, and EntrustAmount is 500
                        // passed through Utility.Round with AmountInterval and RoundType.Down.
                        int waitAmount = componentCodeInfo.CalculateEntrustAmount - invalidAmount;

                        componentCodeInfo.DealAmount = dealAmount;
                        // Simplifies to invalidAmount minus DealAmount, the part of live entrusts
                        // not yet dealt; it is negative when deals exceed the live amount.
                        componentCodeInfo.WaitAmount = componentCodeInfo.CalculateEntrustAmount - waitAmount - componentCodeInfo.DealAmount;
                        componentCodeInfo.EntrustAmount = Bribebex.PTrade.Core.Utility.Round(waitAmount, componentCodeInfo.AmountInterval, RoundType.Down);

                        // 计算成交进度
                        schedule = dealAmount / (double)componentCodeInfo.CalculateEntrustAmount;
                    }

                    // Cuts the ratio to three decimals without rounding up: 2 dealt of 3 gives
                    // 0.6666… and then Floor(666.66)/1000 = 0.666. A CalculateEntrustAmount of
                    // zero makes the double division give NaN with nothing dealt and Infinity
                    // otherwise.
                    componentCodeInfo.Schedule = Math.Floor(schedule * 1000) / 1000;
                    componentCodeInfo.IsComplete = this.IsComponentCodeComplete(componentCodeInfo);
                    // Counts completed components over the whole trade, not just this one, so the
                    // process finishes when the last component completes, in whatever order the
                    // events arrive.
                    int completeCount = dictionary.Values.Count(model => model.IsComplete);
                    // Only one branch runs per event. 普通申购 and 一篮子申购赎回 and 一键申购 advance from
                    // Executing, while 普通赎回 and 一键赎回 advance from Paused; any other pairing
                    // updates the component figures but not CompleteCount or Status.
                    if (processInfo.Status == TPStatus.Executing && processInfo.TradeType == TPType.普通申购)
                    {
                        processInfo.CompleteCount = completeCount;
                        if (completeCount == processInfo.EntrustCount)
                        {
                            processInfo.Status = TPStatus.Success;
                        }
                    }
                    else if (processInfo.Status == TPStatus.Paused && processInfo.TradeType == TPType.普通赎回)
                    {
                        processInfo.CompleteCount = completeCount;
                        if (completeCount == processInfo.EntrustCount)
                        {
                            processInfo.Status = TPStatus.Finished;
                            processInfo.EndTime = DateTime.Now.ToString(BeginTimeFormat);
                        }
                    }
                    else if (processInfo.Status == TPStatus.Executing && processInfo.TradeType == TPType.一篮子申购赎回)
                    {
                        processInfo.CompleteCount = completeCount;
                        if (completeCount == processInfo.EntrustCount)
                        {
                            processInfo.Status = TPStatus.Success;
                            // Auto mode applies only to the trade shown in the view. Stopping the
                            // timer and clearing IsAutoWithdrawing before calling PTradeTrading
                            // keeps the withdraw cycle from running into the next leg.
                            if (tradeNo == this.SelectProcessTradeNo && this.BuyBasketAndPurchaseButtonContent == TPOption.AutoPurchase)
                            {
                                this.WithdrawTimer.Stop();
                                this.IsAutoWithdrawing = false;
                                this.PTradeTrading(tradeNo.ToString(), TPType.一篮子申购赎回, false);
                            }
                        }
                        else if (tradeNo == this.SelectProcessTradeNo)
                        {
                            // The IsAutoWithdrawing test stops each later partial event from
                            // resetting the tick count and starting the timer again. The tick
                            // count and isWithdrawTurn are reset before the timer starts so the
                            // cycle begins from its first turn.
                            if (this.BuyBasketAndPurchaseButtonContent == TPOption.AutoPurchase && processInfo.Status == TPStatus.Executing && !this.IsAutoWithdrawing)
                            {
                                this.autoWithdrawTickCount = 0;
                                this.isWithdrawTurn = true;
                                this.IsAutoWithdrawing = true;
                                this.WithdrawTimer.Start();
                            }
                        }
                    }
                    else if (processInfo.Status == TPStatus.Executing && processInfo.TradeType == TPType.一键申购)
                    {
                        processInfo.CompleteCount = completeCount;
                        if (completeCount == processInfo.EntrustCount)
                        {
                            processInfo.Status = TPStatus.Success;
                            if (tradeNo == this.SelectProcessTradeNo && this.AutoPurchaseButtonContent == TPOption.AutoPurchase)
                            {
                                this.WithdrawTimer.Stop();
                                this.IsAutoWithdrawing = false;
                                this.PTradeTrading(tradeNo.ToString(), TPType.一键申购, false);
                            }
                        }
                        else if (tradeNo == this.SelectProcessTradeNo)
                        {
                            if (this.AutoPurchaseButtonContent == TPOption.AutoPurchase && processInfo.Status == TPStatus.Executing && !this.IsAutoWithdrawing)
                            {
                                this.autoWithdrawTickCount = 0;
                                this.isWithdrawTurn = true;
                                this.IsAutoWithdrawing = true;
                                this.WithdrawTimer.Start();
                            }
                        }
                    }
                    else if (processInfo.Status == TPStatus.Paused && processInfo.TradeType == TPType.一键赎回)
                    {
                        processInfo.CompleteCount = completeCount;
                        if (completeCount == processInfo.EntrustCount)
                        {
                            processInfo.Status = TPStatus.Finished;
                            processInfo.EndTime = DateTime.Now.ToString(BeginTimeFormat);
                            if (tradeNo == this.SelectProcessTradeNo && this.AutoRedeemButtonContent == TPOption.AutoPurchase)
                            {
                                this.WithdrawTimer.Stop();
                                this.IsAutoWithdrawing = false;
                                // Unlike the purchase branches, a finished 一键赎回 calls no further
                                // leg and only switches the button content to EntrustWithdraw.
                                this.AutoRedeemButtonContent = TPOption.EntrustWithdraw;
                            }
                        }
                        else if (tradeNo == this.SelectProcessTradeNo)
                        {
                            if (this.AutoRedeemButtonContent == TPOption.AutoPurchase && processInfo.Status == TPStatus.Paused && !this.IsAutoWithdrawing)
                            {
                                this.autoWithdrawTickCount = 0;
                                this.isWithdrawTurn = true;
                                this.IsAutoWithdrawing = true;
                                this.WithdrawTimer.Start();
                            }
                        }
                    }

                    // ProcessStatus mirrors the process only for the selected trade and only while
                    // no new trade is being set up, so events for other trades never overwrite the
                    // displayed status.
                    if (!this.IsNewTrade && this.SelectProcessTradeNo == processInfo.TradeNo)
                    {
                        this.ProcessStatus = processInfo.Status;
                    }
                }
            }
        }

        /// <summary>
        /// Handles an entrust on the ETF code itself, filling the trade's ETF-level fields in
        /// TradePramInfo rather than a component's. Withdraw entrusts return at once;
        /// ProcessETFWithdrawStatus handles those. The sums follow the same pattern as
        /// ProcessEntrustStatusEvent, but the status moves are keyed to Initial and Processing, and
        /// completion sets CompleteCount to 1 because the ETF counts as a single item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessETFEntrustStatus(int tradeNo, EntrustQryResponse entrust)
        {
            if (entrust.EntrustProp == TradeConstants.EntrustProp_OrdinaryWithdraw)
            {
                return;
            }
            ETFTrendCodeKey etfKey = new ETFTrendCodeKey(entrust.StockCode, entrust.ExchangeType);
            ETFTrendTradeInfo tradeInfo;
            // The ETF must be in ETF_OptionDictionary and the trade must exist; otherwise the
            // response is neither recorded nor counted.
            if (this.ETF_OptionDictionary.ContainsKey(etfKey) && this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                ETFTrendProcessInfo processInfo = tradeInfo.ProcessInfo;
                ETFTrendTradePramInfo tradePramInfo = tradeInfo.TradePramInfo;

                this.ProcessEntrustKeyEvent(tradeInfo.EntrustInfosDictionary, entrust);

                ETFTrendEntrustKey etfTrendEntrustKey = new ETFTrendEntrustKey(entrust.EntrustNo, entrust.ExchangeType);
                if (!processInfo.ETFCodeEntrustNos.Contains(etfTrendEntrustKey))
                {
                    processInfo.ETFCodeEntrustNos.Add(etfTrendEntrustKey);
                }

                int percentAmount = 0;
                int percentCancelAmount = 0;
                for (int i = 0; i < processInfo.ETFCodeEntrustNos.Count; i++)
                {
                    ETFTrendEntrustKey entrustNo = processInfo.ETFCodeEntrustNos[i];
                    lock (this._etfOptionSelectItem_LOCKER)
                    {
                        EntrustQryResponse containEntrust;
                        if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo.EntrustNo, out containEntrust))
                        {
                            if (containEntrust.EntrustStatus != '9')
                            {
                                percentAmount += containEntrust.EntrustAmount - containEntrust.WithdrawAmount;
                            }
                            percentCancelAmount += containEntrust.BusinessAmount;
                        }
                    }
                }
                lock (this._componentDictionary_LOCKER)
                {
                    // Here invalidAmount is the target minus live amounts. With
                    // ETFCalculateEntrustAmount 1000, live 600 and dealt 400: ETFDealAmount 400,
                    // ETFWaitAmount 1000-400-400 = 200, and ETFEntrustAmount is 400 passed through
                    // Utility.Round with interval 100 and RoundType.Down.
                    var invalidAmount = tradePramInfo.ETFCalculateEntrustAmount - percentAmount;
                    tradePramInfo.ETFDealAmount = percentCancelAmount;
                    tradePramInfo.ETFWaitAmount = tradePramInfo.ETFCalculateEntrustAmount - invalidAmount - percentCancelAmount;
                    tradePramInfo.ETFEntrustAmount = Bribebex.PTrade.Core.Utility.Round(invalidAmount, 100, RoundType.Down);
                }
                var schedule = percentCancelAmount / (double)tradePramInfo.ETFCalculateEntrustAmount;
                tradePramInfo.ETFSchedule = Math.Floor(schedule * 1000) / 1000;
                // Completion is judged from the stored deal, wait and target amounts rather than
                // from the raw entrust sums.
                tradePramInfo.IsETFComplete = this.IsAmountComplete(tradePramInfo.ETFDealAmount, tradePramInfo.ETFWaitAmount, tradePramInfo.ETFCalculateEntrustAmount);
                // 成份篮子申购, 买ETF赎回 and 一键赎回 advance from Initial to Completed, while 成份篮子赎回 and 一键申购
                // advance from Processing to Finished with an end time. Only 买ETF赎回 and 一键赎回 call
                // the next leg, and only for the selected trade in auto mode.
                if (processInfo.Status == TPStatus.Initial && processInfo.TradeType == TPType.成份篮子申购)
                {
                    if (tradePramInfo.IsETFComplete)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = TPStatus.Completed;
                    }
                }
                else if (processInfo.Status == TPStatus.Processing && processInfo.TradeType == TPType.成份篮子赎回)
                {
                    if (tradePramInfo.IsETFComplete)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = TPStatus.Finished;
                        processInfo.EndTime = DateTime.Now.ToString(BeginTimeFormat);
                    }
                }
                else if (processInfo.Status == TPStatus.Initial && processInfo.TradeType == TPType.买ETF赎回)
                {
                    if (tradePramInfo.IsETFComplete)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = TPStatus.Completed;
                        if (tradeNo == this.SelectProcessTradeNo && this.BuyETFAndRedeemButtonContent == TPOption.AutoPurchase)
                        {
                            this.PTradeTrading(tradeNo.ToString(), TPType.买ETF赎回, false);
                        }
                    }
                }
                else if (processInfo.Status == TPStatus.Processing && processInfo.TradeType == TPType.一键申购)
                {
                    if (tradePramInfo.IsETFComplete)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = TPStatus.Finished;
                        processInfo.EndTime = DateTime.Now.ToString(BeginTimeFormat);
                        if (tradeNo == this.SelectProcessTradeNo && this.AutoPurchaseButtonContent == TPOption.AutoPurchase)
                        {
                            // A finished 一键申购 does not start the redeem leg; it only switches the
                            // button content to AutoRedeem.
                            this.AutoPurchaseButtonContent = TPOption.AutoRedeem;
                        }
                    }
                }
                else if (processInfo.Status == TPStatus.Initial && processInfo.TradeType == TPType.一键赎回)
                {
                    if (tradePramInfo.IsETFComplete)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = TPStatus.Completed;
                        if (tradeNo == this.SelectProcessTradeNo && this.AutoRedeemButtonContent == TPOption.AutoPurchase)
                        {
                            this.PTradeTrading(tradeNo.ToString(), TPType.一键赎回, false);
                        }
                    }
                }

                if (!this.IsNewTrade && this.SelectProcessTradeNo == processInfo.TradeNo)
                {
                    this.ProcessStatus = processInfo.Status;
                }
            }
        }

        /// <summary>
        /// Marks a trade withdrawn when a withdraw entrust on its ETF arrives. The entrust must
        /// match the ETF's FundCode or StockCode. It is recorded for any status, but the process
        /// changes only when its status is '8' and its property is ordinary withdraw. isDisplayTip
        /// is passed through to the tip methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessETFWithdrawStatus(int tradeNo, EntrustQryResponse entrust, bool isDisplayTip)
        {
            ETFTrendTradeInfo tradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(tradeNo, out tradeInfo))
            {
                ETFTrendCodeKey entrustKey = new ETFTrendCodeKey(tradeInfo.ProcessInfo.ETFCode, tradeInfo.ProcessInfo.ExchangeType);
                if (!this.ETF_OptionDictionary.ContainsKey(entrustKey))
                {
                    return;
                }
                ETFTrendETFCodeInfo etfCodeInfo = this.ETF_OptionDictionary[entrustKey];
                // Both codes are accepted because either may appear on the entrust; a response for
                // neither belongs to another code and is dropped.
                if (etfCodeInfo.FundCode != entrust.StockCode && etfCodeInfo.StockCode != entrust.StockCode)
                {
                    return;
                }

                this.ProcessEntrustKeyEvent(tradeInfo.EntrustInfosDictionary, entrust);
                // Filtering after the record step means a non-withdraw entrust on this ETF is
                // stored but changes no status.
                if (entrust.EntrustStatus != '8' || entrust.EntrustProp != TradeConstants.EntrustProp_OrdinaryWithdraw)
                {
                    return;
                }
                ETFTrendProcessInfo processInfo = tradeInfo.ProcessInfo;
                // 申购-type trades (ETF申购, 一篮子申购赎回, 一键申购) become ComponentPurchaseWithdrawn with the
                // purchase tip; 赎回-type trades (ETF赎回, 买ETF赎回, 一键赎回) become
                // ComponentRedeemWithdrawn with the redeem tip. Other types keep their status,
                // though the ProcessStatus sync below still runs.
                if (processInfo.TradeType == TPType.ETF申购)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentPurchaseWithdrawn;
                    this.ETFPurchaseAndRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }
                else if (processInfo.TradeType == TPType.ETF赎回)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentRedeemWithdrawn;
                    this.ETFRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }
                else if (processInfo.TradeType == TPType.一篮子申购赎回)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentPurchaseWithdrawn;
                    this.ETFPurchaseAndRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }
                else if (processInfo.TradeType == TPType.买ETF赎回)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentRedeemWithdrawn;
                    this.ETFRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }
                else if (processInfo.TradeType == TPType.一键申购)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentPurchaseWithdrawn;
                    this.ETFPurchaseAndRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }
                else if (processInfo.TradeType == TPType.一键赎回)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = TPStatus.ComponentRedeemWithdrawn;
                    this.ETFRedeemTip(tradeNo, processInfo.TradeType, isDisplayTip);
                }

                if (!this.IsNewTrade && this.SelectProcessTradeNo == processInfo.TradeNo)
                {
                    this.ProcessStatus = processInfo.Status;
                }
            }
        }

        /// <summary>
        /// Stores a response under its entrust number and exchange type the first time that key is
        /// seen. Later responses with the same key are ignored, so the stored object is the first
        /// one received and not the latest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEntrustKeyEvent(Dictionary<ETFTrendEntrustKey, EntrustQryResponse> entrustInfos, EntrustQryResponse entrust)
        {
            ETFTrendEntrustKey entrustKey = new ETFTrendEntrustKey(entrust.EntrustNo, entrust.ExchangeType);
            if (!entrustInfos.ContainsKey(entrustKey))
            {
                entrustInfos.Add(entrustKey, entrust);
            }
        }

        /// <summary>
        /// Starts QueryETFCodeInfosAsync through Task.Factory.StartNew and returns without waiting,
        /// so callers must not assume the ETF code data is loaded when this returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartLoadETFTrendData()
        {
            Task.Factory.StartNew(this.QueryETFCodeInfosAsync);
        }

        /// <summary>
        /// The key is built the same way as the ETF keys elsewhere, with the quote's market code
        /// converted to an exchange type. Codes in ETF_OptionDictionary get ETF pricing; every
        /// other code goes to SetTickData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnETFQuoteSnapshotNotify(QuoteSnapshot quote)
        {
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(quote.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quote.MarketCode));
            if (this.ETF_OptionDictionary.ContainsKey(etfCodeKey))
            {
                this.UpdateETFSnapshot(quote);
            }
            else
            {
                this.SetTickData(quote);
            }
        }

        /// <summary>
        /// Refreshes an ETF's prices and arbitrage profits from a snapshot, then feeds the option
        /// list and the selected-ETF view properties. The code info comes from
        /// CodeSourceDictionary, so both dictionaries must hold the key for any update to happen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateETFSnapshot(QuoteSnapshot quote)
        {
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(quote.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(quote.MarketCode));

            ETFTrendCodeSourceInfo tempSourceInfo;
            // An ETF registered in ETF_OptionDictionary but missing from CodeSourceDictionary gets no snapshot update.
            if (!this.CodeSourceDictionary.TryGetValue(etfCodeKey, out tempSourceInfo))
            {
                return;
            }
            ETFTrendETFCodeInfo etfCodeInfo = tempSourceInfo.ETFCodeInfo;

            etfCodeInfo.Snapshot = quote;
            etfCodeInfo.LastPrice = (double)quote.LastPrice;
            // Buy and sell prices come from the quote's handicap level chosen by BuyETFPriceType
            // and SellETFPriceType, so a change to those settings takes effect on the next
            // snapshot.
            etfCodeInfo.ETFBuyPrice = this.GetCodeHandicap(quote, this.BuyETFPriceType).HandicapPrice;
            etfCodeInfo.ETFSellPrice = this.GetCodeHandicap(quote, this.SellETFPriceType).HandicapPrice;

            etfCodeInfo.IOPV = (double)quote.IOPV;

            etfCodeInfo.PremiumSell = this.GetCashSubstitution(etfCodeInfo, '2');
            // Premium and discount profits use BuyIOPV and SellIOPV as already stored on the code
            // info; this method sets IOPV but not those two. With PremiumSell 1.25, BuyIOPV 1.20
            // and ReportUnit 1000000, PremiumProfit is 0.05 × 1000000 = 50000.
            etfCodeInfo.PremiumProfit = (etfCodeInfo.PremiumSell - etfCodeInfo.BuyIOPV) * etfCodeInfo.ReportUnit;
            etfCodeInfo.DiscountBuy = this.GetCashSubstitution(etfCodeInfo, '1');
            etfCodeInfo.DiscountProfit = (etfCodeInfo.SellIOPV - etfCodeInfo.DiscountBuy) * etfCodeInfo.ReportUnit;

            ETFTrendETFCodeInfo etfOptionCodeInfo;
            // ETFOptionDictionary is a different map from ETF_OptionDictionary. Only ETFs listed
            // there receive the two profit figures and a CalculateTradeInfo pass.
            if (this.ETFOptionDictionary.TryGetValue(etfCodeKey, out etfOptionCodeInfo))
            {
                etfOptionCodeInfo.PremiumProfit = etfCodeInfo.PremiumProfit;
                etfOptionCodeInfo.DiscountProfit = etfCodeInfo.DiscountProfit;
                this.CalculateTradeInfo(etfCodeInfo);
            }

            // Matching on FundCode keeps the displayed IOPV and prices tied to the ETF the user
            // has selected; snapshots for other ETFs update only their own code info.
            if (this.SelectedETFCodeInfo.FundCode == etfCodeInfo.FundCode)
            {
                this.ETFIOPV = etfCodeInfo.IOPV;
                this.ETFBuyPrice = etfCodeInfo.ETFBuyPrice;
                this.ETFSellPrice = etfCodeInfo.ETFSellPrice;
            }
        }
    }
}
