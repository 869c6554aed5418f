using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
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
                    tjf9MfRkg4 = 0;
                    vvH9hEA2MX = true;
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
                    tjf9MfRkg4 = 0;
                    vvH9hEA2MX = true;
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
                    tjf9MfRkg4 = 0;
                    vvH9hEA2MX = true;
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
    }
}
