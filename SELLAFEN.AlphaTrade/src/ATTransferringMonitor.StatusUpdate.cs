/*
 * Validates and drives a hedged rebalance that moves holdings from an outgoing portfolio (found by
 * TargetPortfolio.Id) into the buy portfolio (the parent monitor's Id). Before trading, it
 * refreshes hold amounts, tradable and untradable counts, buy-side market value, hedge value and
 * exposure from the shared PortfolioMonitorRegion.MonitorItems. It also builds a spread chart: a
 * historical series from weighted close prices, plus live points from index snapshots.
 * Snapshot-driven updates run under the DataSyncBuyPortfolio or DataSyncSellPortfolio locks.
 * TransferLostFocus compares TargetValue and TargetType with the parent monitor's values to decide
 * whether to start the background calculation, then stores them as handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// 对冲调仓
    /// </summary>
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        /// <summary>
        /// 判断组合数据是否正确
        /// </summary>
        /// <returns></returns>
        private bool CheckTransferring()
        {
            // Every failure path below clears IsUpdateSnapshot before showing its message and
            // returning false, so a failed check also stops snapshot-driven updating.
            if (Utility.IsTradeTime() != true)
            {
                IsUpdateSnapshot = false;
                ((QCControl)ParentMonitor.Container).MessageBox.Show("交易时间15:30-17:00", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Both trigger times become HHmmss integers, so the comparison ignores the date part,
            // e.g. 09:30:00 gives 93000 and 14:55:00 gives 145500; equal times are rejected as
            // well.
            var intBeginTime = int.Parse(TriggerBeginTime.ToString("HHmmss"));
            var intEndTime = int.Parse(TriggerEndTime.ToString("HHmmss"));
            //触发开始死时间不能大于触发结束时间
            if (intBeginTime >= intEndTime)
            {
                AlphaTrade.LogRegion.AddLog(string.Format("开始触发时间[{0}]不能大于结束触发时间[{1}]", intBeginTime, intEndTime), HSLogLevel.Info);
                IsUpdateSnapshot = false;
                ((QCControl)ParentMonitor.Container).MessageBox.Show(string.Format("开始触发时间[{0}]不能大于结束触发时间[{1}]", intBeginTime, intEndTime), "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            else if (DateTime.Now.TimeOfDay > TriggerEndTime.TimeOfDay)
            {
                // Reached only when the window itself is ordered; only the time of day is
                // compared, so an end time of 14:55 fails when checked at 15:00.
                IsUpdateSnapshot = false;
                ((QCControl)ParentMonitor.Container).MessageBox.Show(string.Format("触发结束时间大于当前时间"), "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (AlphaTrade.ContractCodes == null || AlphaTrade.ContractCodes.Count == 0)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("未选择合约代码", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (TargetPortfolio == null)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("未选择目标组合", "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            //获取买入组合
            BuyPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(m => m.Id == ParentMonitor.Id);
            if (BuyPortfolio == null)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("未选择目标组合", "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (TargetMonitorItems.Count == 0)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("该管理组合没有选择交易标的", "错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // The lost-focus check must also pass; unlike the checks above, IsUpdateSnapshot is
            // left as it is when it fails.
            if (!CheckTransferLostFocus()) return false;
            //查找对冲交易组合
            var buyCombination = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == ParentMonitor.Id).FirstOrDefault();
            //查找被调整组合 
            var shiftCombination = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == TargetPortfolio.Id).FirstOrDefault();
            // The shifted combination's target is cleared only when both monitor items exist in
            // the region; the buy combination itself is not modified.
            if (buyCombination != null && shiftCombination != null)
            {
                //如果买入组合是对冲交易组合，那么将目标调仓组合的值改为null，
                //这样调仓的编辑可以使得标签页可以编辑，否则就要点击调仓一次，标签页才会亮起。
                shiftCombination.TransferringMonitor.TargetPortfolio = null;
            }
            // True only after every check has passed and the shifted combination has been reset.
            return true;
        }
        /// <summary>
        /// 更新调出持仓
        /// </summary>
        /// <param name="position"></param>
        public void UpdateSellHoldAmount(ATPortfolioPosition position)
        {
            // Without an outgoing portfolio there is nothing to read from, so the outgoing items
            // keep their current hold amounts.
            if (SellPortfolio != null)
            {
                foreach (ATTradeMonitorItem item in SellMonitorItems)
                {
                    // The outgoing portfolio's monitor item is looked up again for each outgoing
                    // stock, and its positions are matched by StockCode.
                    var monitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == SellPortfolio.Id).FirstOrDefault();
                    var getItem = monitorItem.PortfolioPositions.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                    // The displayed hold amount is overwritten with the live position amount taken
                    // from the region's monitor item.
                    item.HoldAmount = getItem.HoldAmount;
                }
            }
        }
        /// <summary>
        /// 更新买入持仓
        /// </summary>
        public void UpdateBuyHoldAmount()
        {
            // The guard is on BuyPortfolio, but the positions are read from the monitor item of
            // TargetPortfolio.
            if (BuyPortfolio != null)
            {
                if (TargetMonitorItems != null)
                {
                    foreach (ATTradeMonitorItem item in TargetMonitorItems)
                    {
                        // Any exception for one stock, such as a missing monitor item or position,
                        // is swallowed; that item keeps its old HoldAmount and the loop moves on
                        // to the next stock.
                        try
                        {
                            var monitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == TargetPortfolio.Id).FirstOrDefault();
                            var getItem = monitorItem.PortfolioPositions.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                            item.HoldAmount = getItem.HoldAmount;
                        }
                        catch { }

                    }
                }
            }
        }

        /// <summary>
        /// 初始化 目标组合与调出组合交易的走势（走势图）
        /// </summary>
        /// <param name="portfolio"></param>
        public void InitTransfertChart(ATPortfolio portfolio)
        {
            // Without a target portfolio there is no pair of sides to compare, so no chart is
            // scheduled.
            if (TargetPortfolio == null) return;
            // The work is queued on the UI dispatcher and runs later; the emptiness check happens
            // then, so the history is drawn only while InitChartData is still empty, e.g. after
            // InitTransferring has reset it.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                //调出调入交易价格走势
                if (InitChartData.Count == 0)
                {
                    CalculateInitTransfertChart(portfolio);
                }
            }));
        }
        /// <summary>
        /// 计算初始化目标组合与调出组合交易的走势（走势图）
        /// </summary>
        /// <param name="portfolio"></param>
        public void CalculateInitTransfertChart(ATPortfolio portfolio)
        {
            // The list is replaced before any guard, so every early return below still leaves an
            // empty InitChartData.
            InitChartData = new List<SpreadsInfo>();
            if (TargetPortfolio == null || GetSellMonitorDic() == null || TargetMonitorItems == null) return;
            //获取调出调入、目标组交易股票的最小历史数据
            int dataCount = 1000;//先给一个最大值，比较后再赋值
            // dataCount ends as the shortest non-empty history on either side, capped at 1000;
            // e.g. target histories of 250 and 240 points and an outgoing one of 245 give 240, so
            // every index used below exists in each history.
            bool hasData = false;
            //目标组合
            foreach (var item in GetTargetMonitorDic())
            {
                //如果历史数据为空
                var count = item.Value.Count;
                if (count == 0)
                    continue;
                hasData = true;
                //找出最小值
                dataCount = dataCount > count ? count : dataCount;

            }
            //系列数据
            foreach (var item in GetSellMonitorDic())
            {
                //如果历史数据为空
                var count = item.Value.Count;
                if (count == 0)
                    continue;
                //找出最小值
                hasData = true;
                dataCount = dataCount > count ? count : dataCount;
            }
            // One slot per common index; the array starts at zero and accumulates each target
            // stock's close times planned amount.
            double[] TargetPriceValues = new double[dataCount];


            foreach (var item in GetTargetMonitorDic())
            {
                //如果历史数据为空
                if (item.Value.Count == 0)
                    continue;
                // The planned amount of the stock's monitor item, matched by StockCode, weights
                // its close prices.
                ATTradeMonitorItem monitorItem = TargetMonitorItems.Where(m => m.StockCode == item.Key).FirstOrDefault();
                int PlanAmount = 0;
                PlanAmount = monitorItem.PlanAmount;
                for (int i = 0; i < dataCount; i++)
                {
                    // e.g. two stocks closing at 10 and 20 with planned amounts 100 and 50 each
                    // add 1000, so slot i holds 2000.
                    TargetPriceValues[i] += (double)item.Value.ElementAt(i).ClosePrice * PlanAmount;
                }
            }




            double[] SellPriceValues = new double[dataCount];

            foreach (var item in GetSellMonitorDic())
            {
                //如果历史数据为空
                if (item.Value.Count == 0)
                    continue;
                // Outgoing histories with no matching outgoing item add nothing to the sum.
                ATTradeMonitorItem monitorItem = SellMonitorItems.Where(m => m.StockCode == item.Key).FirstOrDefault();
                if (monitorItem != null)
                {
                    int PlanAmount = 0;
                    PlanAmount = monitorItem.PlanAmount;
                    for (int i = 0; i < dataCount; i++)
                    {
                        // Builds the outgoing side's weighted value for index i in the same way as
                        // the target side.
                        SellPriceValues[i] += (double)item.Value.ElementAt(i).ClosePrice * PlanAmount;
                    }
                }
            }
            // hasData is still false when every history was empty.
            // In that case nothing is charted, although InitChartData has already been reset to an
            // empty list.
            if (!hasData)
            {
                return;
            }
            // Each common index becomes one chart point whose value is the ratio of the target sum
            // to the outgoing sum.
            for (int i = 0; i < dataCount; i++)
            {
                SetTargetPriceValue(TargetPriceValues[i]);
                SetSellPriceValue(SellPriceValues[i]);
                // The loop stops at the first index where either sum is zero, which avoids
                // division by zero; points added before that index stay in InitChartData and on
                // the chart.
                if (GetTargetPriceValue() == 0 || GetSellPriceValue() == 0)
                    return;
                // e.g. a target sum of 2000 against an outgoing sum of 1600 stores 1.25 as the
                // spread.
                SetSpreadValue(GetTargetPriceValue() / GetSellPriceValue());
                // Timestamps come from the first non-empty outgoing history, which assumes all histories
                // share the same index order and dates.
                var info = new SpreadsInfo() { Name = "Indicator-Value", Value = GetSpreadValue(), DateTime = GetSellMonitorDic().Values.FirstOrDefault(v => v.Count > 0)[i].DateTime };
                // The point is added to InitChartData right away, while drawing is queued on the
                // chart's dispatcher under a series named by the parent monitor's Id.
                InitChartData.Add(info);
                ((AlphaTrade)Container).PortfolioMatchingSpreadChart.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AlphaTrade.PortfolioMatchingSpreadChart.AddPoint(info, ParentMonitor.Id.ToString());
                }));
            }
        }

        /// <summary>
        /// 目标组合与调出组合交易的走势（走势图
        /// </summary>
        /// <param name="snapshot"></param>
        public void PortfolioMatchingSpreadChart(QuoteSnapshot snapshot)
        {
            // Snapshots are ignored without a target portfolio or outside trade time.
            if (TargetPortfolio == null || Utility.IsTradeTime() != true) return;
            // Each snapshot that passes the guard is handed to OnQuoteSnapshotUpdated first; a
            // chart point is added only for the parent monitor's index code below.
            OnQuoteSnapshotUpdated(snapshot);
            if (snapshot.ProdCode == ParentMonitor.Index.IndexCode && Utility.IsTradeTime(DateTime.Now) == true)
            {
                //目标组合交易价格走势图
                var info = new SpreadsInfo() { Name = "Indicator-Value", Value = GetSpreadValue(), DateTime = DateTime.Now };
                // The live point uses the current spread value with the wall-clock time and is
                // appended after the historical points in the same list.
                InitChartData.Add(info);
                ((AlphaTrade)Container).PortfolioMatchingSpreadChart.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AlphaTrade.PortfolioMatchingSpreadChart.AddPoint(info, ParentMonitor.Id.ToString());
                }));
            }
        }





        #region 对冲调仓加载、计算
        /// <summary>
        /// 初始化对冲调仓界面
        /// </summary>
        /// <param name="portfolio"></param>
        public void InitTransferring(ATPortfolio portfolio)
        {
            // Resets the chart data, so the next InitTransfertChart rebuilds the historical
            // series.
            InitChartData = new List<SpreadsInfo>();
            // The selectable portfolio list is built only while no target is chosen; then outgoing
            // data is loaded before buy data.
            if (TargetPortfolio == null) GetTargetCombinationCollection();
            //初始化调出组合数据
            InitSellData();
            //初始化调入组合数据
            GetBuyPortfolioData();

        }
        /// <summary>
        /// 获取目标组合数据
        /// </summary>
        public void GetTargetCombinationCollection()
        {
            // A fresh collection is built on each call and replaces PortfolioMonitors at the end.
            ObservableCollection<ATPortfolioMonitorItem> collection = new ObservableCollection<ATPortfolioMonitorItem>();
            foreach (ATPortfolioMonitorItem item in AlphaTrade.PortfolioMonitorRegion.MonitorItems)
            {
                // Without a parent monitor, every item is skipped and the list stays empty.
                if (ParentMonitor == null)
                    continue;
                // The parent's own item is never offered as a choice: in Default status it has its
                // counters zeroed and is skipped; otherwise it is dropped by the status filter
                // below.
                if (item.Id == ParentMonitor.Id)
                {
                    //如果组合的状态为待开启，将统计的数量以及统计的总家数归零
                    if (item.TradeStatus == ATPortfolioTradeStatus.Default)
                    {
                        if (item.TransferringMonitor != null)
                        {
                            item.TransferringMonitor.DetailTotalNumber = 0;
                            item.TransferringMonitor.CrossCount = 0;
                            item.TransferringMonitor.TargetSuspendedCount = 0;
                            item.TransferringMonitor.TargetTradingCount = 0;
                            item.TransferringMonitor.TargetUnTradeCount = 0;
                        }
                        continue;
                    }
                    //如果TransferringMonitor不为空并且调入和调出组合都有数据，那么显示成分股的时候显示调入组合的成分股，
                    //如果TransferringMonitor为空或者调入和调出组合无数据，那么显示该组合的成分股
                    if (ParentMonitor.TransferringMonitor != null && ParentMonitor.TransferringMonitor.BuyPortfolio != null && ParentMonitor.TransferringMonitor.SellPortfolio != null)
                    {
                        // When the parent already has both a buy and an outgoing portfolio, the
                        // buy portfolio's monitor item is offered, unless it is this item.
                        var combination = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == ParentMonitor.TransferringMonitor.BuyPortfolio.Id).FirstOrDefault();
                        if (combination != null && item.Id != ParentMonitor.TransferringMonitor.BuyPortfolio.Id) collection.Add(combination);
                    }
                }
                // Only portfolios still in Default status, with the same contract type as the
                // parent's index, can be chosen as a target.
                if (item.TradeStatus != ATPortfolioTradeStatus.Default) continue;
                //如果选择的组合属性和当前组合不一样，那么无法选择
                if (item.Index.ContractType == ParentMonitor.Index.ContractType)
                    collection.Add(item);
            }
            // PortfolioMonitors is assigned the newly built collection.
            PortfolioMonitors = collection;
            TargetPortfolio = TargetPortfolio;
        }
        /// <summary>
        /// 初始化调出组合数据
        /// </summary>>
        public void InitSellData()
        {
            //获取列表数量
            TransferDetailTotalNumber = SellMonitorItems.Count();
            //设置调出成分股为成交过户状态
            IsChecked = true;
            //获取调出组合数据
            GetSellPortfolioData(SellPortfolio);
            //获取调出调入标的可否交易的数量
            RefreshTradeStatus(SellMonitorItems);
        }
        /// <summary>
        /// 目标标的状态情况
        /// </summary>
        public void UpdateTargetMonitorStatus()
        {
            // Recounts target stocks from zero on each call; disabled stocks are forced to
            // Checked. The select-all box becomes false with no tradable stock, true with no
            // untradable one, and null when mixed, e.g. 8 tradable and 2 not.
            if (TargetMonitorItems == null) return;
            TargetTradingCount = 0;
            TargetUnTradeCount = 0;
            //不可交易可交易家数统计
            foreach (ATTradeMonitorItem item in TargetMonitorItems)
            {
                // Tradable stocks are returned to Default on every recount, so a stock that
                // becomes tradable again loses a Checked state from an earlier pass.
                if (item.EnableTrade) item.StockTradeStatus = TransferStockStatus.Default;
                if (!item.EnableTrade)
                {
                    TargetUnTradeCount += 1;
                    //禁止交易的全部设置成成交过户状态
                    item.StockTradeStatus = TransferStockStatus.Checked;
                }
                else
                    TargetTradingCount += 1;
            }


            //用于目标标的选中和未选中时全选按钮的状态
            if (TargetTradingCount == 0)
                TargetIsCheckAll = false;
            else if (TargetUnTradeCount == 0)
                TargetIsCheckAll = true;
            else
                TargetIsCheckAll = null;
        }
        /// <summary>
        /// 调出调入状态情况
        /// </summary>
        public void UpdateTransferStatus()
        {
            // Same counting and tri-state rule as the target side, but applied to the outgoing
            // items and IsCheckAll.
            if (SellMonitorItems == null) return;
            //不可交易可交易家数统计
            TransferTradingCount = 0;
            TransferUnTradeCount = 0;
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                // Reset to Default first, then overridden to Checked below if trading is disabled.
                if (item.EnableTrade) item.StockTradeStatus = TransferStockStatus.Default;
                if (!item.EnableTrade)
                {
                    TransferUnTradeCount += 1;
                    //禁止交易的全部设置成成交过户状态
                    item.StockTradeStatus = TransferStockStatus.Checked;
                }
                else
                    TransferTradingCount += 1;
            }

            //用于调出调入标的选中和未选中时全选按钮的状态
            if (TransferTradingCount == 0)
                IsCheckAll = false;
            else if (TransferUnTradeCount == 0)
                IsCheckAll = true;
            else
                IsCheckAll = null;

        }
        /// <summary>
        /// 更新调入市值
        /// </summary>
        public void UpdateBuyMarketValue(QuoteSnapshot snapshot = null)
        {
            // Nothing is updated without a buy portfolio, a monitor item for it, or any positions.
            if (BuyPortfolio == null) return;
            ATPortfolioMonitorItem item = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == BuyPortfolio.Id).FirstOrDefault();
            if (item == null || item.PortfolioPositions.Count == 0) return;
            //如果快照表空
            if (snapshot == null)
            {
                //没有标的则退出
                if (TargetMonitorItems == null) return;
                // Without a snapshot, the total is rebuilt from every target stock that has a
                // matching position.
                item.MarketValue = 0;
                foreach (var position in TargetMonitorItems)
                {
                    // Target stocks without a position in the buy portfolio contribute nothing.
                    ATPortfolioPosition portfolioPosition = item.PortfolioPositions.Where(m => m.StockCode == position.StockCode).FirstOrDefault();
                    if (portfolioPosition != null)
                    {
                        //更新持仓市值
                        portfolioPosition.MarketValue = position.LastPrice * portfolioPosition.HoldAmount;

                        ///计算投资组合的市值(不包含期指和期权市值)
                        double positionValue = 0;

                        //目标标的的最新价格
                        double lastPrice = QuoteHelper.GetLastPrice(position.StockCode, position.MarketCode);
                        // Stocks without a quote (price 0) are left out of the total and keep
                        // their old LastPrice; e.g. a hold of 1000 at 12.5 adds 12500.
                        if (lastPrice == 0) continue;
                        //持仓价格走势变更
                        position.LastPrice = lastPrice;
                        //计算市值
                        positionValue = portfolioPosition.HoldAmount * lastPrice;
                        // MarketValue is reset before the loop, so this builds a fresh total,
                        // like the snapshot branch.
                        item.MarketValue += positionValue;
                    }
                }
            }
            else
            {
                // Snapshot-driven recalculation is serialized with other users of
                // DataSyncBuyPortfolio.
                lock (DataSyncBuyPortfolio)
                {
                    //行情快照更改目标标的最新价后需 需要更改调入组合的市场价值 市值
                    if (BuyPortfolio != null && TargetMonitorItems != null)
                    {
                        // Only a snapshot of the buy portfolio's own index, matched on both
                        // product and market code, triggers a recount; stock snapshots change
                        // nothing here.
                        if (BuyPortfolio.Index.IndexCode == snapshot.ProdCode && BuyPortfolio.Index.MarketCode == snapshot.MarketCode)
                        {
                            double totalIndexPrice = 0d;
                            foreach (var position in TargetMonitorItems)
                            {
                                ATPortfolioPosition portfolioPosition = item.PortfolioPositions.Where(m => m.StockCode == position.StockCode).FirstOrDefault();
                                if (portfolioPosition != null)
                                {
                                    //更新持仓市值
                                    portfolioPosition.MarketValue = position.LastPrice * portfolioPosition.HoldAmount;
                                    // The live position amount is also copied back onto the target
                                    // item.
                                    position.HoldAmount = portfolioPosition.HoldAmount;
                                }
                                else
                                    continue;
                                ///计算投资组合的市值(不包含期指和期权市值)
                                double positionValue = 0;
                                //目标标的的最新价格
                                double lastPrice = QuoteHelper.GetLastPrice(position.StockCode, position.MarketCode);
                                // Stocks quoted at 0 are skipped and add nothing to the
                                // index-snapshot total.
                                if (lastPrice == 0) continue;

                                //计算市值
                                positionValue = portfolioPosition.HoldAmount * lastPrice;
                                totalIndexPrice += positionValue;

                            }
                            // The total is written once after the loop rather than growing on
                            // item.MarketValue step by step.
                            item.MarketValue = totalIndexPrice;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新调入对冲市值
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateBuyHedgingMarketValue(QuoteSnapshot snapshot = null)
        {
            // Hedge values are kept on the buy portfolio's monitor item; without it nothing
            // changes.
            if (BuyPortfolio == null) return;
            ATPortfolioMonitorItem item = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == BuyPortfolio.Id).FirstOrDefault();
            if (item == null) return;
            //如果快照表空
            if (snapshot == null)
            {
                //对冲持仓手数和对冲市值
                int totalAmount = 0;
                // Full recount: each position's signed value is holds times multiplier times
                // price, e.g. -2 lots at multiplier 300 and price 4000 give -2,400,000, stored on
                // the position as 2,400,000.
                double totalHedgingMarketValue = 0;
                foreach (var position in item.HedgingPositions)
                {
                    double lastPrice = QuoteHelper.GetLastPrice(position.ContractCode, position.MarketCode);
                    //更新对冲持仓市值
                    double hedgingMarketValue = position.HoldAmount * item.Index.Multiplier * lastPrice;
                    position.MarketValue = Math.Abs(hedgingMarketValue);
                    //计算对冲手数
                    totalAmount += position.HoldAmount;
                    //计算对冲市值
                    totalHedgingMarketValue += hedgingMarketValue;
                }
                // Net lots keep their sign, e.g. -2 and +1 give -1.
                item.HedgingAmount = totalAmount;

                // The signed sum is stored as an absolute, so long and short positions offset each
                // other before the sign is dropped.
                item.HedgingMarketValue = Math.Abs(totalHedgingMarketValue);
            }
            else
            {
                // The single-contract update is serialized through DataSyncSellPortfolio, not the
                // buy-side lock.
                lock (DataSyncSellPortfolio)
                {
                    //找对冲的对冲成分股
                    ATPortfolioHedgingPosition position = item.HedgingPositions.FirstOrDefault(m => m.ContractCode == snapshot.ProdCode);
                    if (position != null)
                    {
                        //更新对冲持仓市值
                        double hedgingMarketValue = position.HoldAmount * item.Index.Multiplier * (double)snapshot.LastPrice;

                        // The signed total is rebuilt from the stored absolute using the sign of
                        // the net lots: negative lots mean a negative total.
                        double tmpIndexHedgingMarketValue = item.HedgingAmount >= 0 ? item.HedgingMarketValue : -item.HedgingMarketValue;
                        // The old contribution is taken out using its stored absolute; e.g. a lone
                        // short of -2 at 4000 to 4100 gives 0 here, then abs(0 - 2,460,000) =
                        // 2,460,000.
                        if (position.HoldAmount < 0)
                        {
                            tmpIndexHedgingMarketValue += position.MarketValue;
                        }
                        else
                        {
                            tmpIndexHedgingMarketValue -= position.MarketValue;
                        }
                        // The new value is stored as an absolute, like in the full recalculation.
                        // The total below adds the signed value and then takes the absolute of the
                        // result.
                        position.MarketValue = Math.Abs(hedgingMarketValue);
                        item.HedgingMarketValue = Math.Abs(tmpIndexHedgingMarketValue + hedgingMarketValue);
                    }
                }
            }


        }
        /// <summary>
        /// 更新暴露敞口
        /// </summary>
        public void UpdateBuyExposure()
        {
            if (BuyPortfolio == null) return;

            ATPortfolioMonitorItem item = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(m => m.Id == BuyPortfolio.Id).FirstOrDefault();
            if (item == null || item.PortfolioPositions.Count == 0) return;
            // The base value is rebuilt from zero as holds times each detail's base price, over
            // details that have a matching position.
            item.BaseMarketValue = 0;
            foreach (ATPortfolioDetail detail in BuyPortfolio.Details)
            {
                ATPortfolioPosition position = item.PortfolioPositions.Where(m => m.StockCode == detail.StockCode).FirstOrDefault();
                if (position != null)
                {
                    //调入 持有基础市值
                    item.BaseMarketValue += position.HoldAmount * detail.BasePrice;
                }
            }

            // The guard avoids division by zero; e.g. a market value of 12,000,000 at index 4000
            // and multiplier 300 is 10 lots, so HedgingAmount -10 gives exposure 0. MarketValue
            // and HedgingAmount come from the two update methods above, so those run first for
            // current figures.
            if (item.IndexPrice != 0 && item.Index.Multiplier != 0)
            {
                //计算暴露敞口 =市场总市值/指数最新价（基准价）/合约乘数+手动对冲手数
                item.Exposure = item.MarketValue / item.IndexPrice / item.Index.Multiplier + item.HedgingAmount;
            }
            // Base exposure uses the same formula with base values and IndexBasePrice, guarded
            // against a zero divisor.
            if (item.IndexBasePrice != 0 && item.Index.Multiplier != 0)
            {
                //计算暴露敞口（基准价） =基础市场总市值/合约乘数/最新价（基准价）+手动对冲手数
                item.BaseExposure = item.BaseMarketValue / item.Index.Multiplier / item.IndexBasePrice + item.HedgingAmount;
                // The ratio guard prevents division by zero; e.g. 12,000,000 / 4000 / 300 = 10
                // lots and hedging -8 give (1 - 0.8) * 100 = 20 percent.
                if (item.BaseMarketValue != 0)
                {
                    //计算暴露敞口总比例 暴露敞口比例 =1+对冲手数/(市场总市值/指数最新价（基准价）/合约乘数) 以百分比为单位
                    item.BaseExposureRatio = (1 + item.HedgingAmount / (item.BaseMarketValue / item.IndexBasePrice / item.Index.Multiplier)) * 100;
                }

            }
        }
        /// <summary>
        /// 调仓输入信息 失去焦点
        /// </summary>
        public void TransferLostFocus()
        {
            // && binds before ||: the method returns when value and type both match the parent's,
            // or when the parent has no target.
            if (TargetValue == ParentMonitor.TargetValue && TargetType == ParentMonitor.TargetType
                || ParentMonitor.TransferringMonitor.TargetPortfolio == null)
                return;
            // The outgoing portfolio is found by TargetPortfolio.Id; First throws when no
            // portfolio has that Id.
            var sellPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(m => m.Id == TargetPortfolio.Id);
            // After this point, at least one input differs. Calculation starts only when exactly
            // one of value and type changed; when both change, nothing is started but both are
            // still recorded.
            if (!CalculateTotalMarketValue(sellPortfolio))
                return;
            //用于第一次加载调仓组合的时候
            if (TargetValue == ParentMonitor.TargetValue || TargetType == ParentMonitor.TargetType)
                TradeTransferring();
            // Recording the parent's inputs marks them as handled, so a repeated lost focus with
            // the same inputs returns early.
            TargetValue = ParentMonitor.TargetValue;
            TargetType = ParentMonitor.TargetType;

        }

        #endregion

        #region 调仓交易

        /// <summary>
        /// 对冲调仓选项卡切换 为了让目标价值和目标类型保持一致以买入调出调入市值相等情况
        /// </summary>
        /// <param name="status"></param>
        /// <param name="CurrentTradeStatus"></param>
        public void TabItemSwitch(ATPortfolioTradeStatus? status = null, ATPortfolioTradeStatus CurrentTradeStatus = ATPortfolioTradeStatus.Transferring)
        {
            //设置对冲单市值和手数
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);
            // Hedging data is set even when the guard returns, e.g. with no target items, empty
            // MonitorItems or IsNeedCalculate false.
            if (TargetMonitorItems == null || !(MonitorItems.Count > 0) || !IsNeedCalculate) return;
            // The value and type are synced to the parent's, so a later TransferLostFocus sees no
            // change.
            TargetValue = ParentMonitor.TargetValue;
            TargetType = ParentMonitor.TargetType;
            // Recalculation runs only when the tab's status is null or differs from
            // CurrentTradeStatus (Transferring by default), and only while the parent is not
            // already transferring.
            if ((status == null || status.Value != CurrentTradeStatus) && ParentMonitor.TradeStatus != ATPortfolioTradeStatus.Transferring)
            {
                // Order matters: outgoing plan amounts first, then outgoing data, then transfer
                // details, then hedge plan lots; the hedge data is set again at the end so it
                // reflects the new plan.
                var sellPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(m => m.Id == TargetPortfolio.Id);
                //计算调出计划数量并且设置成 标的计算数量
                CalculateSellPlanNumber(sellPortfolio);
                //设置调出成分股为成交过户状态
                InitSellData();
                //调出标的成为标的价格
                CalculateTransferDetails();
                //计算对冲手数=总对冲手数-对冲概念手数；
                ParentMonitor.HedgingMonitorItem.CalculateTranferPlanAmount(this);
                //设置对冲单市值和手数
                ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);
            }
        }



        /// <summary>
        /// 开始调仓计算
        /// </summary>
        private void TradeTransferring()
        {
            // The busy status is shown before the work starts on a background thread.
            OnShowStatus(true);
            // StartNew returns at once, passing TransferringComplete to Transferring on a pool
            // thread; callers such as TransferLostFocus carry on and update TargetValue before the
            // calculation finishes.
            Task.Factory.StartNew(delegate
            {
                Transferring(TransferringComplete);
                //如果是调仓，那么开启后台计算标的价格
            });
        }
        #endregion
    }
}
