/*
 * Keeps a rebalancing monitor's sell-side and buy-side item lists in step with fills and quotes. A
 * fill enters through UpdatePosition, which changes the buy portfolio's position value and then
 * refreshes structure, exposures and transfer statistics. CalculateTransferDetails sizes buy plans
 * from the sell portfolio's value through CalculateBuyPlanNumber and CalculateBuyPlanAmount, and
 * then CalculateTransferAmount nets stocks that sit on both sides. Quote snapshots update last
 * prices and add price-driven value changes to BuyPotifolioMarketValue and
 * SellPotifolioMarketValue, whose ratio feeds UpdatePrice_Ratio. Helpers count halted and crossing
 * stocks, set which buy items may trade, and let the user cap sell plans to holdings or sellable
 * amounts.
 */
namespace SELLAFEN.AlphaTrade
{
    using DevExpress.Xpf.Core;
    using SELLAFEN;
    using SELLAFEN.AlgoTrade;
    using SELLAFEN.DataCenter;
    using QUABERIX.Common.Models;
    using QUABERIX.Component.Quote;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;

    /// <summary>
    /// 调仓监控
    /// </summary>
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        #region 公共方法

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        /// <param name="item"></param>
        /// <param name="amount"></param>
        /// <param name="balance"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatePosition(ATTradeMonitorItem item, int amount, double balance)
        {
            try
            {
                // A zero fill changes nothing, so the early return also skips every recalculation
                // below.
                if (amount == 0)
                {
                    return;
                }

                ATPortfolioPosition position = null;

                // First throws if the buy portfolio or the stock position is missing. The catch
                // below then ends the update and writes the error to the log.
                ATPortfolioMonitorItem targetMonitorItem = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == BuyPortfolio.Id).First();

                // The position is matched on stock code alone within the buy portfolio's monitor
                // item.
                position = targetMonitorItem.PortfolioPositions.Where(p => p.StockCode == item.StockCode).First();

                // The value change happens under the DataSyncBuyPortfolio lock so that other code
                // locking the same object does not see a half-applied update.
                lock (DataSyncBuyPortfolio)
                {
                    //市值按照当前价格计算
                    var change = 0d;
                    // Values the fill at the item's current last price, not the fill price; for
                    // example 300 shares at a last price of 12.5 adds 3750, and a negative amount
                    // lowers the value.
                    change = amount * item.LastPrice;
                    position.MarketValue += change;
                }
                //更新组合结构
                UpdatePortfolioStructure();

                //计算调仓中证券的成交总额之和
                UpdateBuyHoldAmount();

                // Exposures are recomputed after the structure and hold amount, because they read
                // the portfolio values updated above.
                UpdateBuyExposure();
                UpdateSellExposure();
                //数据统计
                CalculateTransferDetails();
            }
            catch (Exception ex)
            {
                // Any failure in the chain, including a missing portfolio or position, is only
                // logged with the parent monitor's name as prefix, so changes made before the
                // failure stay in place.
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ":" + ex.Message, TORREBEX.Log.HSLogLevel.Error);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 刷新证券最新行情
        /// </summary>
        /// <param name="snapshot"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuoteSnapshotUpdated(QuoteSnapshot snapshot)
        {
            // Exceptions here go only to debug output, so a bad snapshot silently leaves prices
            // and market values as they were.
            try
            {
                // The key uses only the part of the market code before the first dot. It must
                // match the keys already held in BuyQuoteSnapshotDic and SellQuoteSnapshotDic.
                var market = snapshot.MarketCode.Split('.')[0];
                // For example a market code of "1.XSHG" with product code "600000" gives the key
                // "600000.1".
                var key = snapshot.ProdCode + "." + market;

                if (BuyQuoteSnapshotDic != null && BuyQuoteSnapshotDic.ContainsKey(key))
                {
                    //复制当前快照行情数据
                    var preSnapshot = QuoteSnapshot.Clone(snapshot);
                    //查找对应的监控证券
                    ATTradeMonitorItem monitorItem = TargetMonitorItems.Where(p => p.StockCode == snapshot.ProdCode).FirstOrDefault();

                    // In the Crossing status the item shows the previous close and a zero change
                    // instead of the snapshot's last price.
                    if (preSnapshot.TradeStatus == QUABERIX.Common.Models.TradeStatus.Crossing)
                    {
                        monitorItem.LastPrice = (double)snapshot.PreClose;
                        monitorItem.PriceChangeRatio = 0;
                    }
                    else
                    {
                        monitorItem.LastPrice = (double)preSnapshot.LastPrice;
                        // ChangePct arrives as a percentage and is stored as a fraction, so 1.5
                        // becomes 0.015.
                        monitorItem.PriceChangeRatio = (double)preSnapshot.ChangePct / 100;
                    }

                    //调仓买入组合成分证券未成交市值变化价值
                    if (preSnapshot.OfferInfos[0].Price != decimal.Zero)
                    {
                        // Adds the plan amount times the move in the best offer since the stored
                        // snapshot; plan 1000 with the offer going from 10.00 to 10.05 adds 50.
                        BuyPotifolioMarketValue += monitorItem.PlanAmount * (double)(preSnapshot.OfferInfos[0].Price - BuyQuoteSnapshotDic[key].OfferInfos[0].Price);
                        //更新上一个状态的Snapshot
                        BuyQuoteSnapshotDic[key] = preSnapshot;
                    }
                }

                // Not an else branch: a code held on both sides updates both the buy and the sell
                // totals from the same snapshot.
                if (SellQuoteSnapshotDic != null && SellQuoteSnapshotDic.ContainsKey(key))
                {
                    //复制当前快照行情数据
                    var preSnapshot = QuoteSnapshot.Clone(snapshot);
                    //查找对应的监控证券
                    var monitorItem = SellMonitorItems.Where(p => p.StockCode == snapshot.ProdCode).FirstOrDefault();

                    if (preSnapshot.TradeStatus == QUABERIX.Common.Models.TradeStatus.Crossing)
                    {
                        monitorItem.LastPrice = (double)snapshot.PreClose;
                        monitorItem.PriceChangeRatio = 0;
                    }
                    else
                    {
                        monitorItem.LastPrice = (double)preSnapshot.LastPrice;
                        monitorItem.PriceChangeRatio = (double)preSnapshot.ChangePct / 100;
                    }

                    //调仓卖出组合成分证券未成交市值变化价值
                    if (preSnapshot.BidInfos[0].Price != decimal.Zero)
                    {
                        // The sell side is valued on the best bid instead of the best offer. The
                        // stored snapshot is replaced only when that bid is nonzero, so a quote
                        // with no bid leaves the old baseline for the next comparison.
                        SellPotifolioMarketValue += monitorItem.PlanAmount * (double)(preSnapshot.BidInfos[0].Price - SellQuoteSnapshotDic[key].BidInfos[0].Price);
                        //更新上一个状态的Snapshot
                        SellQuoteSnapshotDic[key] = preSnapshot;
                    }
                }

                //买入市值和卖出市值均为零则返回
                if (BuyPotifolioMarketValue == 0 || SellPotifolioMarketValue == 0)
                {
                    // The guard also keeps the division below from using a zero denominator.
                    return;
                }
                //计算价差比例
                //更新买卖组合价格变化
                UpdatePrice_Ratio(SellPotifolioMarketValue / BuyPotifolioMarketValue);
            }
            catch (Exception error)
            {
                Debug.WriteLine(error.Message.ToString());
            }
        }

        /// <summary>
        /// 统计停牌数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountTransferSuspended()
        {
            TransferSuspendedCount = 0;
            // Counts only sell-side items whose status is Halt; the buy side is counted separately
            // by CountTargetSuspended.
            TransferSuspendedCount = SellMonitorItems.Count(p => p.StockStatus == StockStatus.Halt);
        }

        /// <summary>
        /// 统计停牌数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountTargetSuspended()
        {
            TargetSuspendedCount = 0;
            // Same count as CountTransferSuspended, taken over the buy-side items.
            TargetSuspendedCount = TargetMonitorItems.Count(p => p.StockStatus == StockStatus.Halt);
        }

        /// <summary>
        /// 计算交叉数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountCross()
        {
            CrossCount = 0;
            if (TargetMonitorItems == null)
            {
                return;
            }

            // Each sell/buy pair with equal stock code and market code adds one, so duplicate
            // entries on either side are counted once per pair.
            foreach (ATTradeMonitorItem sItem in SellMonitorItems)
            {
                foreach (ATTradeMonitorItem bItem in TargetMonitorItems)
                {
                    if (bItem.StockCode == sItem.StockCode && bItem.MarketCode == sItem.MarketCode)
                    {
                        CrossCount++;
                    }
                }
            }
        }


        /// <summary>
        /// 设置买入组合监控列表明细的选中状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectAllTargetItems()
        {
            if (TargetMonitorItems == null)
            {
                return;
            }

            foreach (var item in TargetMonitorItems)
            {
                // Changed, halted and abnormal items are skipped and keep whatever EnableTrade
                // value they already had.
                if (item.StockStatus == StockStatus.Changed || item.StockStatus == StockStatus.Halt || item.StockStatus == StockStatus.Abnormal)
                {
                    continue;
                }

                var index = item.StockName.IndexOf("PT");

                // Any stock name containing "PT" is left untradeable, even during select-all.
                if (index > -1)
                {
                    item.EnableTrade = false;
                }
                else
                {
                    item.EnableTrade = true;
                    item.StockTradeStatus = TransferStockStatus.Normal;
                }
            }

            // The counts are taken over all items, including the skipped ones, so the two counts
            // always add up to the list size.
            TargetTradingCount = TargetMonitorItems.Count(p => p.EnableTrade);
            TargetUnTradeCount = TargetMonitorItems.Count(p => !p.EnableTrade);
            // The checked flag becomes true even when some items stay disabled.
            TargetMonitorItemIsChecked = true;
        }


        /// <summary>
        /// 设置买入组合监控列表明细的全清状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearAllTargetItems()
        {
            if (TargetMonitorItems == null)
            {
                return;
            }

            foreach (var item in TargetMonitorItems)
            {
                // Unlike select-all, clearing applies to every item whatever its stock status.
                item.EnableTrade = false;
                item.StockTradeStatus = TransferStockStatus.UnTrade;
            }

            TargetTradingCount = TargetMonitorItems.Count(p => p.EnableTrade);
            TargetUnTradeCount = TargetMonitorItems.Count(p => !p.EnableTrade);
            TargetMonitorItemIsChecked = false;
        }


        /// <summary>
        /// 调仓监控表格内证券活跃应用状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshTradeStatus(ObservableCollection<ATTradeMonitorItem> monitorItems)
        {
            if (monitorItems == null)
            {
                return;
            }

            foreach (var item in monitorItems)
            {
                // Disabled items keep both their trade status and their stock status unchanged.
                if (!item.EnableTrade)
                {
                    continue;
                }

                item.StockTradeStatus = TransferStockStatus.Normal;

                // The quote lookup uses only the part of the market code before the first dot.
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode.Split('.')[0]);
                item.StockStatus = QuoteHelper.GetStockStatus(snapshot);
            }
        }


        /// <summary>
        /// 证券是否全部成交
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAllTraded(ObservableCollection<ATTradeMonitorItem> monitorItems)
        {
            // An empty list returns true.
            foreach (var item in monitorItems)
            {
                //可能出现的情况：计划份额 当前成交 剩余份额   1、2300  2200  0  2、2300  2290  10
                if (item.PlanAmount != item.BusinessAmount && item.RemainAmount >= 100)
                {
                    // An item counts as done when the business amount equals the plan or the
                    // remainder is under 100.
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 统计调仓数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateTransferAmount()
        {
            // The net amounts are written back into PlanAmount in place, so the result depends on
            // the plans at call time; CalculateTransferDetails runs this after the buy plans have
            // been recomputed.
            if (TargetMonitorItems == null)
            {
                return;
            }

            //获取买入组合
            var buyPortfolio = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == BuyPortfolio.Id).FirstOrDefault();
            //获取卖出组合
            var sellPortfolio = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == SellPortfolio.Id).FirstOrDefault();

            //相同证券在买入组合和卖出组合取交集，按照买入数量-卖出数量，得出实际买卖数量

            //买入组合
            foreach (var B_item in TargetMonitorItems)
            {
                //卖出组合
                foreach (var S_item in SellMonitorItems)
                {
                    // Only stocks with the same code and market on both sides are netted; the
                    // netted part goes into OverlapAmount on both items.
                    if (B_item.StockCode == S_item.StockCode && B_item.MarketCode == S_item.MarketCode)
                    {
                        //1、买大于卖
                        var result = B_item.PlanAmount - S_item.PlanAmount;
                        // Buy plan larger: for buy 1000 and sell 300, the buy remainder is taken
                        // from the original 1000 minus the 300 overlap, fill and order amounts,
                        // then the buy plan becomes 700 and the sell plan 0.
                        if (result > 0)
                        {
                            var jcValue_1 = S_item.PlanAmount;
                            //剩余数量

                            B_item.RemainAmount = B_item.PlanAmount - jcValue_1 - B_item.BusinessAmount - B_item.OrderAmount;

                            B_item.PlanAmount = result;
                            B_item.OverlapAmount = jcValue_1;

                            // Progress uses the new net plan, which is positive in this branch.
                            B_item.Progress = (double)(B_item.BusinessAmount) / (B_item.PlanAmount);

                            S_item.PlanAmount = 0;
                            S_item.OverlapAmount = jcValue_1;
                            // The sell plan is zero here, so progress is set to 1 whenever the
                            // overlap is nonzero.
                            if (S_item.OverlapAmount != 0 && S_item.PlanAmount == 0)
                            {
                                S_item.Progress = 1;
                            }

                            // The sell remainder is computed from the zeroed plan, after the plan
                            // is overwritten.
                            S_item.RemainAmount = S_item.PlanAmount - jcValue_1 - S_item.BusinessAmount - S_item.OrderAmount;
                        }
                        //2、买小于卖
                        else if (result < 0)
                        {
                            var jcValue_1 = B_item.PlanAmount;
                            // The sell remainder is taken before the plan is reduced, so it starts
                            // from the original sell plan.
                            S_item.RemainAmount = S_item.PlanAmount - jcValue_1 - S_item.BusinessAmount - S_item.OrderAmount;

                            S_item.PlanAmount = S_item.PlanAmount - jcValue_1;
                            B_item.OverlapAmount = jcValue_1;

                            S_item.Progress = (double)(S_item.BusinessAmount) / (S_item.PlanAmount);

                            B_item.PlanAmount = 0;
                            S_item.OverlapAmount = jcValue_1;
                            if (B_item.OverlapAmount != 0 && B_item.PlanAmount == 0)
                            {
                                B_item.Progress = 1;

                            }

                            // The buy remainder is computed after the buy plan is set to zero.
                            B_item.RemainAmount = B_item.PlanAmount - jcValue_1 - B_item.BusinessAmount - B_item.OrderAmount;
                        }
                        //3、相等
                        else
                        {
                            // Equal plans net out fully: both plans become 0 and the whole plan
                            // becomes the overlap on both sides.
                            var jcValue = B_item.PlanAmount;

                            B_item.OverlapAmount = jcValue;
                            S_item.OverlapAmount = jcValue;


                            B_item.PlanAmount = result;
                            S_item.PlanAmount = result;

                            if (B_item.OverlapAmount != 0 && B_item.PlanAmount == 0)
                            {
                                B_item.Progress = 1;
                            }
                            if (S_item.OverlapAmount != 0 && S_item.PlanAmount == 0)
                            {
                                S_item.Progress = 1;
                            }

                            B_item.RemainAmount = B_item.PlanAmount - B_item.OverlapAmount - B_item.BusinessAmount - B_item.OrderAmount;
                            // Both remainders start from the buy item's plan and overlap, which
                            // match the sell item's here because the plans were equal.
                            S_item.RemainAmount = B_item.PlanAmount - B_item.OverlapAmount - S_item.BusinessAmount - S_item.OrderAmount;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 计算调仓明细
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateTransferDetails()
        {
            // The sell-side total and halt count are refreshed even when no target portfolio is
            // set.
            TransferDetailTotalNumber = SellMonitorItems.Count();
            //统计停牌数量
            CountTransferSuspended();

            if (TargetPortfolio != null)
            {
                // Buy plans are recomputed from the sell portfolio's value before CountCross and
                // the netting further below read them.
                GetBuyPortfolioData();

                //计算买入组合成交数量
                CalculateBuyPlanNumber(BuyPortfolio);

                DetailTotalNumber = TargetPortfolio.BuyingMonitor.DetailTotalNumber;


                //统计交叉数量
                CountCross();

                //统计停牌数量
                CountTargetSuspended();

                //计算调仓统计图
                CalculateInitTransfertChart(SellPortfolio);
            }


            //统计调仓数量
            CalculateTransferAmount();
        }

        /// <summary>
        /// 重置组合交易状态和持仓显示
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetTradeStatus()
        {
            // Both the parent and target portfolios go back to the default trade status and hide
            // their positions together.
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;
            TargetPortfolio.TradeStatus = ATPortfolioTradeStatus.Default;

            ParentMonitor.IsShowPosition = false;
            TargetPortfolio.IsShowPosition = false;
        }

        /// <summary>
        /// 卖出组合持仓与卖出计划份额比较
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckSellPlanAgainstHold()
        {
            string message = "";
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                // The limit is the current hold plus the amount already filled; for plan 1000,
                // hold 600 and fill 200, the item is reported and capped to 800.
                if (item.PlanAmount > item.HoldAmount + item.BusinessAmount)
                {
                    message = message + item.StockCode + "证券卖出份额：" + item.PlanAmount.ToString() + "大于持仓数量" + (item.HoldAmount + item.BusinessAmount).ToString() + "进行" + "\r\n";
                }
            }

            // With no offending items no dialog is shown.
            if (message == "")
            {
                return;
            }
            message += "修改卖出份额？";
            // The dialog lists every offending stock; answering No leaves all plans unchanged.
            MessageBoxResult result = ((QCControl)Container).MessageBox.Show(message + "\r\n是-修改卖出份额，否，退出", "提示", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                foreach (ATTradeMonitorItem item in SellMonitorItems)
                {
                    if (item.PlanAmount > item.HoldAmount + item.BusinessAmount)
                    {
                        item.PlanAmount = item.HoldAmount + item.BusinessAmount;
                        // The remainder is recomputed from the capped plan, less the overlap,
                        // order and filled amounts.
                        item.RemainAmount = item.PlanAmount - item.OverlapAmount - item.OrderAmount - item.BusinessAmount;
                    }
                }
                // After capping, SellMonitorItems and TempMonitorItems are passed to AEqualBObj.
                AEqualBObj(SellMonitorItems, TempMonitorItems);
            }
        }

        #region 调仓份额计算

        /// <summary>
        /// 计算买入组合成交数量（按照100股计，大于需向上取整）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateBuyPlanNumber(ATPortfolio aTPortfolio)
        {
            // Nothing is computed when the sell portfolio has no monitor item.
            var item = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == SellPortfolio.Id).FirstOrDefault();
            if (item != null)
            {
                //卖出组合持仓总市值
                var holdamountsum = 0.0;
                foreach (var p_item in SellPortfolio.Details)
                {
                    var position = item.PortfolioPositions.First(p => p.StockCode == p_item.StockCode);
                    // The sell side is valued at each detail's base price times the held amount;
                    // First throws if a detail has no matching position.
                    holdamountsum += (p_item.BasePrice * position.HoldAmount);
                }
                // A sell portfolio with no valued holdings stops here, leaving the buy plans as
                // they were.
                if (holdamountsum == 0) { return; }
                //目标市值
                var target = ParentMonitor.TargetValue;
                if (ParentMonitor.TargetType == TargetType.Ratio)
                {
                    // In Ratio mode the target value is scaled by the sell details' total weight;
                    // weights summing to 0.8 with a target value of 1,000,000 give 800,000.
                    target = SellPortfolio.Details.Sum(p => p.Weight) * ParentMonitor.TargetValue;
                }

                //计算调仓资金
                CalculateBuyPlanAmount(aTPortfolio, target, holdamountsum);
            }
        }


        /// <summary>
        /// 计算买入组合的成交份额
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateBuyPlanAmount(ATPortfolio aTPortfolio, double targetvalue, double positionsum)
        {
            //获取买入组合
            var buyItem = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == BuyPortfolio.Id).FirstOrDefault();

            //计算已持仓总市值
            var thisportfoliosum = 0.0;
            // Values the given portfolio's current holdings at base price, using positions from
            // the buy portfolio's monitor item.
            foreach (var item in aTPortfolio.Details)
            {
                //已持仓份额*基准价
                var Posistion = buyItem.PortfolioPositions.First(p => p.StockCode == item.StockCode);
                thisportfoliosum += Posistion.HoldAmount * (item.BasePrice);
            }

            //买入计划总金额=已持仓总市值+卖出持仓总市值-目标市值
            double buyplansum = 0;


            if (ParentMonitor.TargetType == TargetType.Ratio)
            {
                // For example 200,000 already held plus 900,000 of sell holdings minus a 100,000
                // target gives 1,000,000 to spread over the buy items by weight.
                buyplansum = thisportfoliosum + positionsum - targetvalue;

                foreach (var item in TargetMonitorItems)
                {
                    //成分股成分权重
                    var portfoliodetail = aTPortfolio.Details.Where(p => p.StockCode == item.StockCode).FirstOrDefault();
                    //计划买入总额*成分股权重
                    var sum = portfoliodetail.Weight * buyplansum;
                    //成分股基准价
                    var baseprice = portfoliodetail.BasePrice;
                    //使用取整方式计算整百的成交份额
                    var posistion = buyItem.PortfolioPositions.First(p => p.StockCode == item.StockCode);
                    // A detail of weight 0.05 receives 50,000; Utility.Round turns that into a
                    // share count from the base price, the item's RoundType and a lot size of 100.
                    var theoreticalShareCount = Utility.Round(sum, baseprice, item.RoundType, 100);
                    // The rounded count is also written to the position as its target amount.
                    posistion.TargetAmount = theoreticalShareCount;
                    var holdAmount = posistion.HoldAmount;

                    // Only the shortfall against the current hold is planned: a 1500 target with
                    // 400 held plans 1100, and a hold above the target plans 0.
                    if (theoreticalShareCount > holdAmount)
                    {
                        item.PlanAmount = theoreticalShareCount - holdAmount;
                    }
                    else
                    {
                        item.PlanAmount = 0;
                    }
                    item.RemainAmount = item.PlanAmount;
                    // Progress is updated only for a nonzero plan, so a zero plan keeps its
                    // previous progress.
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }
                }
            }
            else
            {
                // Both branches apply the same formula; the Ratio difference is already in the
                // target value passed in.
                buyplansum = thisportfoliosum + positionsum - targetvalue;

                foreach (var item in TargetMonitorItems)
                {
                    //成分股成分权重
                    var portfoliodetail = aTPortfolio.Details.Where(p => p.StockCode == item.StockCode).FirstOrDefault();
                    //计划买入总额*成分股权重
                    var sum = portfoliodetail.Weight * buyplansum;
                    //成分股基准价
                    var baseprice = portfoliodetail.BasePrice;
                    //使用取整方式计算整百的成交份额
                    var theoreticalShareCount = Utility.Round(sum, baseprice, item.RoundType, 100);
                    var posistion = buyItem.PortfolioPositions.First(p => p.StockCode == item.StockCode);
                    posistion.TargetAmount = theoreticalShareCount;
                    var holdAmount = posistion.HoldAmount;


                    if (theoreticalShareCount > holdAmount)
                    {
                        item.PlanAmount = theoreticalShareCount - holdAmount;
                    }
                    else
                    {
                        item.PlanAmount = 0;
                    }
                    item.RemainAmount = item.PlanAmount;
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 卖出计划份额与可卖数量比较
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckSellPlanAgainstEnable()
        {
            // Holdings are queried once for the trade account and reused for both the check and
            // the capping, so both passes see the same figures.
            List<StockHoldInfoQueryResponse> eallhold = SELLAFENContext.EntrustData.GetStockHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.Trade), null);
            string message = "";
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                // Holdings are matched by stock code and by ExchangeType equal to the item's full
                // market code.
                StockHoldInfoQueryResponse Ehold = eallhold.Where(p => p.StockCode == item.StockCode && p.ExchangeType == item.MarketCode).FirstOrDefault();
                int EnabedCount = 0;
                // A stock with no matching holding counts as zero sellable, so any positive plan
                // for it is reported and later capped to 0.
                if (Ehold != null)
                {
                    EnabedCount = Ehold.EnableAmount;
                }
                if (item.PlanAmount > EnabedCount)
                {
                    message = message + item.StockCode + "证券卖出份额：" + item.PlanAmount.ToString() + "大于可卖份额" + EnabedCount.ToString() + "进行" + "\r\n";
                }
            }
            if (message == "")
            {
                return;
            }
            message += "修改卖出份额？";
            MessageBoxResult result = ((QCControl)Container).MessageBox.Show(message + "\r\n是-修改卖出份额，否，退出", "提示", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                foreach (ATTradeMonitorItem item in SellMonitorItems)
                {
                    StockHoldInfoQueryResponse Ehold = eallhold.Where(p => p.StockCode == item.StockCode && p.ExchangeType == item.MarketCode).FirstOrDefault();
                    int EnabedCount = 0;
                    if (Ehold != null)
                    {
                        EnabedCount = Ehold.EnableAmount;
                    }
                    if (item.PlanAmount > EnabedCount)
                    {
                        // The plan is capped to the sellable amount and the remainder recomputed
                        // from the capped plan.
                        item.PlanAmount = EnabedCount;
                        item.RemainAmount = item.PlanAmount - item.OverlapAmount - item.OrderAmount - item.BusinessAmount;

                    }
                }
                // This check passes TempBMonitorItems to AEqualBObj, where the hold check passes
                // TempMonitorItems.
                AEqualBObj(SellMonitorItems, TempBMonitorItems);
            }

        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 更新价格；
        /// 参数为空时，更新所有价格；
        /// 参数不为空时，更新对应价格;
        /// </summary>
        /// <param name="snapshot"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UpdatePrice(QuoteSnapshot snapshot = null)
        {
            // With no snapshot, every item on both sides is refreshed from a looked-up quote; the
            // buy side only when a buy portfolio and its item list exist.
            if (snapshot == null)
            {
                foreach (var monitorItem in SellMonitorItems)
                {
                    // Here the lookup takes the full market code.
                    snapshot = QuoteHelper.GetSnapshot(monitorItem.StockCode, monitorItem.MarketCode);
                    UpdatePrice(monitorItem, snapshot);
                }

                if (BuyPortfolio != null && TargetMonitorItems != null)
                {
                    foreach (var monitorItem in TargetMonitorItems)
                    {
                        snapshot = QuoteHelper.GetSnapshot(monitorItem.StockCode, monitorItem.MarketCode);
                        UpdatePrice(monitorItem, snapshot);
                    }
                }
            }
            else
            {
                if (SellMonitorItems != null)
                {
                    // A pushed snapshot is matched on product code only, and only the first match
                    // on each side is updated.
                    var sItem = SellMonitorItems.FirstOrDefault(p => p.StockCode == snapshot.ProdCode);
                    if (sItem != null)
                    {
                        UpdatePrice(sItem, snapshot);
                    }
                }

                if (BuyPortfolio != null && TargetMonitorItems != null)
                {
                    var bItem = TargetMonitorItems.FirstOrDefault(p => p.StockCode == snapshot.ProdCode);
                    if (bItem != null)
                    {
                        UpdatePrice(bItem, snapshot);
                    }
                }

            }
        }

        #endregion
        /// <summary>
        /// 更新卖出组合调仓后的敞口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSellExposure()
        {
            // First throws if the sell portfolio has no monitor item.
            ATPortfolioMonitorItem SellPM = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(p => p.Id == SellPortfolio.Id).First();

            // Both divisors must be nonzero; otherwise the previous exposure values are kept.
            if (SellPM.IndexBasePrice != 0 && SellPM.Index.Multiplier != 0)
            {
                // Market value converted to index units plus the hedging amount: 12,000,000 / 4000
                // / 300 = 10, and a hedging amount of -8 gives an exposure of 2.
                SellPM.BaseExposure = SellPM.BaseMarketValue / SellPM.IndexBasePrice / SellPM.Index.Multiplier + SellPM.HedgingAmount;
                if (SellPM.BaseMarketValue != 0)
                {
                    // The ratio is the hedged share of those units as a percentage: (1 + (-8 /
                    // 10)) * 100 = 20; it is skipped when the market value is zero.
                    SellPM.BaseExposureRatio = (1 + (SellPM.HedgingAmount / (SellPM.BaseMarketValue / SellPM.IndexBasePrice / SellPM.Index.Multiplier))) * 100;
                }
            }
        }

    }
}
