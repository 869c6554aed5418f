/*
 * Derives per-process remaining and completed counts, computes offset order prices for ETF
 * components, and handles quote subscriptions, timers, saving trade info and two consumer loops.
 * Both counts read ETFTrendTradeInfo.ProcessInfo from TradeNoInfosDictionary by process ID and
 * fall back to a component count or to zero when the process is absent. A price starts from the
 * quote returned by GetCodeHandicap, adds a tick or percent offset, is clamped to the snapshot's
 * limit price and is rounded to two decimals. SaveTradeInfo serializes a copy of the dictionary
 * under _tradeTypeInfos_LOCKER and always clears isTradeDataChanged afterwards.
 * HandleTradeDataAsync and UpdateCodeData loop over consuming enumerables and keep waiting for new
 * items; EntrustQryResponseAdd feeds the first one.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 获取进程剩余数量
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        private int GetProcessRemainCount(int processID)
        {
            // Stays 0 only when the process is unknown and no component has a positive calculated
            // amount.
            var result = 0;

            if (TradeNoInfosDictionary.TryGetValue(processID, out ETFTrendTradeInfo tradeInfo))
            {
                //交易类型
                string tradeType = tradeInfo.ProcessInfo.TradeType;

                //进程状态
                string status = tradeInfo.ProcessInfo.Status;

                //总下单数量
                int totalEntrustCount = 0;

                // Counts the components that will produce an order, e.g. amounts 100, 0, 200, 0
                // and 300 give 3.
                var keyArray = ETFComponentCodesDictionary.Keys.ToArray();
                for (int i = 0; i < keyArray.Length; i++)
                {
                    if (ETFComponentCodesDictionary[keyArray[i]].CalculateEntrustAmount > 0)
                    {
                        totalEntrustCount = totalEntrustCount + 1;
                    }
                }

                // For 认购 in status 等待撤单, and for every 申购, the stored EntrustCount replaces the
                // component count; other combinations keep the component count.
                if (tradeType == "认购" && status == "等待撤单")
                {
                    totalEntrustCount = tradeInfo.ProcessInfo.EntrustCount;
                }
                else if (tradeType == "申购")
                {
                    totalEntrustCount = tradeInfo.ProcessInfo.EntrustCount;
                }

                result = totalEntrustCount;
            }
            else
            {
                // An unknown process ID falls back to the same count of components with a positive
                // calculated amount.
                var keyArray = ETFComponentCodesDictionary.Keys.ToArray();
                for (int i = 0; i < keyArray.Length; i++)
                {
                    if (ETFComponentCodesDictionary[keyArray[i]].CalculateEntrustAmount > 0)
                    {
                        result = result + 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取进程已完成数量
        /// </summary>
        /// <param name="processID"></param>
        /// <param name="tradeType"></param>
        /// <returns></returns>
        private int GetProcessCompletedCount(int processID, string tradeType)
        {
            // The trade type string chooses the reader; any unmatched type, including null, gives
            // 0.
            switch (tradeType)
            {
                case "买入":
                    return GetPurchaseCompletedCount(processID);

                case "认购":
                    return GetSubscribeCompletedCount(processID);

                case "赎回":
                    return GetRedeemCompletedCount(processID);

                case "卖出":
                    return GetSellCompletedCount(processID);

                case "申购":
                    // 申购 reuses the 卖出 reader, so it returns CompleteCount whatever the process
                    // status is.
                    return GetSellCompletedCount(processID);

                default:
                    return 0;
            }
        }

        /// <summary>
        /// 获取申购已完成数量
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        private int GetPurchaseCompletedCount(int processID)
        {
            if (TradeNoInfosDictionary.TryGetValue(processID, out ETFTrendTradeInfo tradeInfo))
            {
                //进程状态
                string status = tradeInfo.ProcessInfo.Status;

                // Only status 部分成功 yields the stored CompleteCount; every other status, and a
                // missing process, gives 0.
                if (status == "部分成功")
                {
                    return TradeNoInfosDictionary[processID].ProcessInfo.CompleteCount;
                }
                else if (status == "成功")
                {
                    return 0;
                }
                else if (status == "失败")
                {
                    return 0;
                }
                else if (status == "申购撤单完成")
                {
                    return 0;
                }
                else if (status == "非指定时间内")
                {
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取认购已完成数量
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        private int GetSubscribeCompletedCount(int processID)
        {
            if (TradeNoInfosDictionary.TryGetValue(processID, out ETFTrendTradeInfo tradeInfo))
            {
                // Only status 等待撤单 yields CompleteCount; every other status gives 0.
                if (tradeInfo.ProcessInfo.Status == "等待撤单")
                {
                    return tradeInfo.ProcessInfo.CompleteCount;
                }

                return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取赎回已完成数量
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        private int GetRedeemCompletedCount(int processID)
        {
            if (TradeNoInfosDictionary.TryGetValue(processID, out ETFTrendTradeInfo tradeInfo))
            {
                //进程状态
                string status = tradeInfo.ProcessInfo.Status;

                // As with the buy count, only 部分成功 returns CompleteCount and all other statuses
                // return 0.
                if (status == "部分成功")
                {
                    return tradeInfo.ProcessInfo.CompleteCount;
                }
                else if (status == "成功")
                {
                    return 0;
                }
                else if (status == "失败")
                {
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取卖出已完成数量
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        private int GetSellCompletedCount(int processID)
        {
            var result = 0;

            // Returns the stored CompleteCount for any status, and 0 when the process ID is not in
            // the dictionary.
            if (TradeNoInfosDictionary.TryGetValue(processID, out ETFTrendTradeInfo tradeInfo))
            {
                result = tradeInfo.ProcessInfo.CompleteCount;
            }

            return result;
        }

        /// <summary>
        /// 更新交易价格
        /// </summary>
        /// <param name="componentInfo"></param>
        /// <param name="priceName"></param>
        /// <returns></returns>
        private double UpdateTradePrice(ETFTrendComponentCodeInfo componentInfo, char priceName)
        {
            // Default tick size, used unchanged when the component has no snapshot.
            double priceStep = 0.01;

            //需要判断证券是否存在，对于某些没有快照的证券可能会为null
            if(componentInfo.Snapshot != null)
            {
                // Passes "XHKG" for a snapshot whose MarketCode is "HK" and "H" for any other
                // market, together with the component market and the user's node type.
                priceStep = TradeHelper.GetPriceStep(componentInfo.Snapshot.MarketCode == "HK" ? "XHKG" : "H", 
                                                     componentInfo.ComponentMarket, 
                                                     SecuUser.NodeType);
            }
            
            //添价之后的最终交易价格
            double priceWithOffset = 0;

            // The character '1' selects the buy side; any other value falls through to the sell
            // branch.
            if (priceName == '1') //买入
            {
                var handicapPrice = GetCodeHandicap(componentInfo.Snapshot, BuyComponentPriceType).HandicapPrice;

                // In tick mode the offset is counted in ticks, otherwise it is a percentage of the
                // quote; e.g. a quote of 10.00 with 2 ticks of 0.01 gives 10.02, while a 1 percent
                // offset gives 10.10.
                priceWithOffset = BuyPriceOffsetType == "跳" ? handicapPrice + (BuyPriceOffsetValue * priceStep) : 
                                                               handicapPrice + (handicapPrice * BuyPriceOffsetValue / 100);

                if(componentInfo.Snapshot != null && componentInfo.Snapshot.UpPrice > 0)
                {
                    // Caps the buy price at the snapshot's UpPrice, e.g. 10.10 against an UpPrice
                    // of 10.05 becomes 10.05; an UpPrice of 0 or below skips the cap.
                    priceWithOffset = priceWithOffset.DoubleGreaterThan((double)componentInfo.Snapshot.UpPrice) ? (double)componentInfo.Snapshot.UpPrice : priceWithOffset;
                }
            }
            else //卖出
            {
                var handicapPrice = GetCodeHandicap(componentInfo.Snapshot, SellComponentPriceType).HandicapPrice;

                // For a sale, the offset is subtracted so a positive offset puts the price below the
                // quote; e.g. quote 10.00 with 3 ticks of 0.01 gives 9.97, and a negative offset
                // raises the price above the quote.
                priceWithOffset = SellPriceOffsetType == "跳" ? handicapPrice - (SellPriceOffsetValue * priceStep) : 
                                                               handicapPrice - (handicapPrice * SellPriceOffsetValue / 100);

                if (componentInfo.Snapshot != null && componentInfo.Snapshot.DownPrice > 0)
                {
                    // Floors the sell price at DownPrice when the offset price would fall below
                    // it; a DownPrice of 0 or below skips the floor.
                    priceWithOffset = priceWithOffset.DoubleLessThan((double)componentInfo.Snapshot.DownPrice) ? (double)componentInfo.Snapshot.DownPrice : priceWithOffset;
                }
            }

            // decimal.Round with no mode rounds midpoints to even, so 10.125 becomes 10.12 and
            // 10.135 becomes 10.14.
            return (double)decimal.Round((decimal)priceWithOffset, 2);
        }

        private void SubscribeSnapshot(Dictionary<ETFTrendCodeKey, QuoteCode> quoteCodes)
        {
            // A null or empty map subscribes nothing.
            if (quoteCodes == null || quoteCodes.Count <= 0)
            {
                return;
            }

            // Only the dictionary values are sent; this view model is passed as the subscriber
            // with SubscribeType.Stock.
            List<QuoteCode> _quoteCodes = new List<QuoteCode>();
            var keyArray = quoteCodes.Keys.ToArray();

            for (int i = 0; i < keyArray.Length; i++)
            {
                _quoteCodes.Add(quoteCodes[keyArray[i]]);
            }

            QuoteHelper.SubscribeSnapshot(_quoteCodes, this, SubscribeType.Stock);
        }

        /// <summary>
        /// Mirrors SubscribeSnapshot with the same null and empty guard, passing this view model so
        /// the subscriptions made by SubscribeSnapshot are the ones cancelled.
        /// </summary>
        private void CancelSubscribeSnapshot(Dictionary<ETFTrendCodeKey, QuoteCode> quoteCodes)
        {
            if (quoteCodes == null || quoteCodes.Count <= 0)
            {
                return;
            }

            List<QuoteCode> _quoteCodes = new List<QuoteCode>();
            var keyArray = quoteCodes.Keys.ToArray();

            for (int i = 0; i < keyArray.Length; i++)
            {
                _quoteCodes.Add(quoteCodes[keyArray[i]]);
            }

            //取消证券的订阅
            QuoteHelper.CancelSubscribeSnapshot(_quoteCodes, this);
        }

        /// <summary>
        /// Each of the five timers is stopped only if it was created, and its Elapsed handler is
        /// detached so no further ticks reach this view model.
        /// </summary>
        private void StopTimer()
        {
            if (tickTimer != null)
            {
                tickTimer.Stop();
                tickTimer.Elapsed -= TickTimer_Elapsed;
            }

            if (dealCheckTimer != null)
            {
                dealCheckTimer.Stop();
                dealCheckTimer.Elapsed -= DealCheckTimer_Elapsed;
            }

            if (WithdrawTimer != null)
            {
                WithdrawTimer.Stop();
                WithdrawTimer.Elapsed -= AutoWithdraw_Tick;
            }

            if (queryTimeSectionTimer != null)
            {
                queryTimeSectionTimer.Stop();
                queryTimeSectionTimer.Elapsed -= QueryTimeSection_Tick;
            }

            if (singleEntrustTimer != null)
            {
                singleEntrustTimer.Stop();
                singleEntrustTimer.Elapsed -= SingleEntrustTimer_Elapsed;
            }
        }

        /// <summary>
        /// 保存交易信息
        /// </summary>
        /// <param name="isForce"></param>
        private void SaveTradeInfo(bool isForce = false)
        {
            try
            {
                if (TradeNoInfosDictionary == null)
                {
                    return;
                }

                //文件路径
                string filePath = string.Format("NewTrenddoneinfo{0}-{1}",
                                                SecuUser.FundAccount,
                                                initDate);

                // A forced save writes even when isTradeDataChanged is false.
                if (isForce)
                {
                    lock (_tradeTypeInfos_LOCKER)
                    {
                        // The copy is taken under the lock, so serialization works on a separate
                        // dictionary instead of one another thread may be changing.
                        var takeexcuteresult = TradeNoInfosDictionary.ToDictionary(r => r.Key, r => r.Value);

                        //保存交易信息
                        DataHelper.SaveUserToolJsonData(filePath,
                                                        takeexcuteresult,
                                                        TypeNameHandling.None);
                    }

                    return;
                }

                // A non-forced save writes only when a change has been flagged.
                if (isTradeDataChanged)
                {
                    lock (_tradeTypeInfos_LOCKER)
                    {
                        var takeexcuteresult = TradeNoInfosDictionary.ToDictionary(r => r.Key, r => r.Value);

                        #region 保存交易信息

                        //保存交易信息
                        DataHelper.SaveUserToolJsonData(filePath,
                                                        takeexcuteresult,
                                                        TypeNameHandling.None);

                        #endregion
                    }

                }
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the finally block still clears the flag, so the
                // same data is not retried until another change sets it.
                UcfContext.LogException(ex, null);
            }
            finally
            {
                // Runs on every path, including the early return for a null dictionary and a
                // forced save.
                isTradeDataChanged = false;
            }
        }

        private void OnGetETFTrendTradeList()
        {
            InitTradeProcessCollection();
        }
        
        private void OnSaveETFCacheData()
        {
            // Always writes the cache, bypassing the change flag.
            SaveTradeInfo(true);
        }

        private void InitDataGrid()
        {
            // May leave MinEntrustGrid null when no GridControl named "dataGrid" is found;
            // UpdateDataGridSortMode checks for that.
            MinEntrustGrid = VisualTreeOper.FindFirstVisualChild<GridControl>(View, "dataGrid");
        }

        /// <summary>
        /// 添加委托回报
        /// </summary>
        /// <param name="message"></param>
        private void EntrustQryResponseAdd(SecuEntrustUpdateMessage message)
        {
            // Queues the entrust info for HandleTradeDataAsync to consume.
            EntrustStatusCollection.Add(message.EntrustInfo);
        }

        private void OnResumeCompleted(Task task)
        {
            // IsCompleted is also true for a faulted or cancelled task, so initialization runs in
            // those cases too.
            if (task.IsCompleted)
            {
                ETFTrendTipInfo = "正在初始化数据...";

                InitTradeCollection();

                ETFTrendTipInfo = "初始化完成";

                // Keeps the 初始化完成 message visible for one second by blocking the calling thread;
                // IsReady is set only after the message is cleared.
                Thread.Sleep(1000);

                ETFTrendTipInfo = string.Empty;

                IsReady = true;
            }
        }

        private void HandleTradeDataAsync()
        {
            // Items taken while isClosed is set are removed from the queue but not applied.
            foreach (var entrustQry in EntrustStatusCollection.GetConsumingEnumerable())
            {
                try
                {
                    if (!isClosed)
                    {
                        UpdateEntrust(entrustQry);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one entrust is logged and the loop moves on to the next item.
                    LogHelper.LogException(ex, null);
                }
            }
        }

        /// <summary>
        /// 更新行情
        /// </summary>
        private void UpdateCodeData()
        {
            foreach (var snapshot in SnapshotCollection.GetConsumingEnumerable())
            {
                try
                {
                    // Each queued snapshot is applied in arrival order.
                    OnETFQuoteSnapshotNotify(snapshot);
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the loop continues with the next
                    // snapshot.
                    LogHelper.LogError(string.Format("ETFTrendViewModel：{0}", ex.Message));
                }
            }
        }

        private void UpdateDataGridSortMode()
        {
            if (MinEntrustGrid != null)
            {
                // One refresh is enough, so the loop stops at the first filtered column; with no
                // filtered column nothing is refreshed.
                for (int i = 0; i < MinEntrustGrid.Columns.Count; i++)
                {
                    if (MinEntrustGrid.Columns[i].IsFiltered)
                    {
                        //当存在筛选的条件时，立即刷新数据
                        MinEntrustGrid.RefreshData();

                        break;
                    }
                }
            }
        }
    }
}
