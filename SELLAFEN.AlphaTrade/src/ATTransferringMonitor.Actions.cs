/*
 * Runs the transfer monitor's actions: it recomputes market values and hedge exposure for the
 * target and buy portfolios, and handles start, stop, cancel, manual transfer, clear and progress
 * updates. A manual transfer starts in OnManual, which checks a series of conditions in order. It
 * may first run ManualTaskEntrustEnd on a background task to withdraw all orders and rebuild the
 * plans, then continue through CallBack. ManualOrder then resets the buying and selling items,
 * refreshes values and exposure, and places the sell orders before the target orders. All of these
 * work on ParentMonitor, TargetPortfolio, BuyPortfolio, SellMonitorItems and TargetMonitorItems.
 */
#region 系统引用
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
#endregion

namespace SELLAFEN.AlphaTrade
{
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        #region 方法

        /// <summary>
        /// 刷新换仓监控指数
        /// </summary>
        private void UpdateIndex()
        {
            //目标指数组合的市值和基础市值
            var targetIndex = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(item => item.Id == TargetPortfolio.Id).First();

            // Market value uses LastPrice and base value uses BasePrice, both weighted by
            // HoldAmount; for example 100 shares at last price 10 and base price 8 add 1000 and
            // 800.
            var IndexMarketValue = 0.0;
            var IndexBaseValue = 0.0;
            foreach (var item in targetIndex.PortfolioPositions)
            {
                // A position without a quote yet (LastPrice 0) is left out of both sums, so the
                // two totals always cover the same positions.
                if (item.LastPrice != 0)
                {
                    IndexMarketValue += item.HoldAmount * item.LastPrice;
                    IndexBaseValue += item.HoldAmount * item.BasePrice;
                }
            }
            // If no position had a quote, the total is zero and the previous MarketValue and
            // BaseMarketValue stay in place rather than being overwritten with zero.
            if (IndexMarketValue != 0)
            {
                targetIndex.MarketValue = IndexMarketValue;
                targetIndex.BaseMarketValue = IndexBaseValue;
            }

            //买入指数组合的市值和基础市值
            var buyIndex = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(item => item.Id == BuyPortfolio.Id).First();
            // The buy portfolio is summed by the same rules; Enumerable.First throws if either
            // portfolio id has no monitor item.
            var indexMarketValue = 0.0;
            var indexBaseValue = 0.0;
            foreach (var item in buyIndex.PortfolioPositions)
            {
                if (item.LastPrice != 0)
                {
                    indexMarketValue += item.HoldAmount * item.LastPrice;
                    indexBaseValue += item.HoldAmount * item.BasePrice;
                }
            }
            // As above, a zero total keeps the buy portfolio's earlier values.
            if (indexMarketValue != 0)
            {
                buyIndex.MarketValue = indexMarketValue;
                buyIndex.BaseMarketValue = indexBaseValue;
            }
        }

        /// <summary>
        /// 刷新换仓监控指数暴露
        /// </summary>
        private void CalculateExposure()
        {
            // Reads MarketValue, so UpdateIndex must run first in ManualOrder for the exposure to
            // match current prices.
            var indexPrefolio = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(item => item.Id == TargetPortfolio.Id).First();
            // Both divisors are checked for zero; if either is zero, Exposure keeps its last
            // value.
            if (indexPrefolio.IndexPrice != 0 && indexPrefolio.Index.Multiplier != 0)
            {
                // Example: MarketValue 3,000,000, IndexPrice 5000 and Multiplier 300 give 2, which
                // is then added to HedgingAmount; with HedgingAmount -2 the Exposure is 0.
                indexPrefolio.Exposure = indexPrefolio.MarketValue / indexPrefolio.IndexPrice / indexPrefolio.Index.Multiplier + indexPrefolio.HedgingAmount;
            }
        }

        #endregion


        #region 命令

        /// <summary>
        /// 更新换仓清单判断条件命令
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand UpdateTargetMonitorStatusCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand around the same method.
                return new RelayCommand(this.UpdateTargetMonitorStatus);
            }
        }

        /// <summary>
        /// 更新换仓状态
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand UpdateTransferStatusCommand
        {
            get
            {
                return new RelayCommand(this.UpdateTransferStatus);
            }
        }

        /// <summary>
        /// JsonIgnore keeps the command properties out of Newtonsoft serialization of the monitor.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand TransferLostFocusCommand
        {
            get
            {
                return new RelayCommand(this.TransferLostFocus);
            }
        }


        //当动态快照更新完毕后能否开始下单
        public bool IsUpdateSnapshot
        {
            get
            {
                // Set to false when ManualTaskEntrustEnd starts and when OnManual rejects a
                // missing target, and back to true once the sell, transfer and hedge plans have
                // been recalculated.
                return GetValue(() => IsUpdateSnapshot);
            }
            set
            {
                SetValue(() => IsUpdateSnapshot, value);
            }
        }

        /// <summary>
        /// 启动项目
        /// </summary>
        protected override void OnStart()
        {
            // The status display is updated before the end-time check, so it changes even when the
            // start is refused.
            OnShowStatus(true);

            if (Portfolio!=null)
            {
                // Only the time of day is compared, so the date part of TriggerEndTime plays no
                // role; the check runs only when Portfolio is set.
                if (TriggerEndTime.TimeOfDay < DateTime.Now.TimeOfDay)
                {
                    AlphaTrade.MessageBox.Show("换仓结束时间已过," +
                                                 "请先修改换仓截止时间" );
                    return;
                }
            }

            // The transfer runs on a thread-pool task, so OnStart returns at once.
            Task.Factory.StartNew(StartTransferring);
        }

        /// <summary>
        /// 停止项目
        /// </summary>
        protected override void OnStop()
        {
            // A portfolio in Transferring with no target of its own that is listed as another
            // monitor item's BuyPortfolio returns here without stopping anything and without a
            // message.
            if (ParentMonitor.TransferringMonitor.TargetPortfolio == null && ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
            {
                foreach (var item in AlphaTrade.PortfolioMonitorRegion.MonitorItems)
                {
                    if (item.TransferringMonitor.BuyPortfolio != null && item.TransferringMonitor.BuyPortfolio.Id == ParentMonitor.Id)
                    {
                        return;
                    }
                }
            }

            // Set before the trade managers are stopped, so the flag is already raised when their
            // OnStop runs.
            AllStockNeedStop = true;

            if (TradeManager != null)
            {
                foreach (var item in TradeManager)
                {
                    item.OnStop();
                }
            }

            foreach (var item in SellMonitorItems)
            {
                item.TradeMonitor.TradeStatus = AlgoTradeStatus.Stopped;
            }

            foreach (var item in TargetMonitorItems)
            {
                item.TradeMonitor.TradeStatus = AlgoTradeStatus.Stopped;
            }

            // Clearing IsTrading lets OnCancel proceed afterwards, because OnCancel refuses while
            // IsTrading is true.
            ParentMonitor.IsTrading = false;
            TransferTimeIsShow = true;

            //记录投资组合停止日志
            AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ":已停止", HSLogLevel.Info);
        }

        /// <summary>
        /// 命令持仓组合暂停投资
        /// </summary>
        protected override void OnCancel()
        {
            //撤单持仓组合交易中状态
            if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Selling)
            {
                // Buying and selling are checked first, so this message appears ahead of any other
                // reason for refusing.
                string tradeStatus = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("组合在" + tradeStatus + "中禁止撤单",
                                            "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Same buy-portfolio test as OnStop, but here the user is told which portfolio uses
            // this one.
            if (ParentMonitor.TransferringMonitor.TargetPortfolio == null && ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
            {
                foreach (var item in AlphaTrade.PortfolioMonitorRegion.MonitorItems)
                {
                    if (item.TransferringMonitor.BuyPortfolio != null && item.TransferringMonitor.BuyPortfolio.Id == ParentMonitor.Id)
                    {
                        AlphaTrade.MessageBox.Show(ParentMonitor.Name + "是" + item.Name + "的买入组合, 请先停止换仓",
                                                 "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            // As in the buying and selling monitors, a running transfer must be stopped first.
            if (ParentMonitor.IsTrading)
            {
                // Cancelling is refused while trading; the user has to stop first, since OnStop
                // clears IsTrading.
                AlphaTrade.MessageBox.Show("正在交易，不能撤消交易！",
                                            "警告", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Anything other than Yes leaves every status unchanged.
            var result = AlphaTrade.MessageBox.Show("是否停止组合交易？",
                                                      "询问", MessageBoxButton.YesNo);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                // The hedging item, the parent and the target portfolio are all reset to Default
                // before the cancel is passed on, so later status checks see idle portfolios.
                ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Default;
                ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;

                if (ParentMonitor.TransferringMonitor.TargetPortfolio != null)
                {
                    ParentMonitor.TransferringMonitor.TargetPortfolio.TradeStatus = ATPortfolioTradeStatus.Default;
                }

                // AllStockNeedStop is set before the trade managers are cancelled, as in OnStop.
                AllStockNeedStop = true;

                FuOne();

                // Resets the target and buy portfolios, stops the hedging monitor and rebuilds the
                // transfer hedging data.
                InitTransferData();

                foreach (var item in MonitorItems)
                {
                    item.StockNeedStop = true;
                }

                foreach (var item in MonitorItems)
                {
                    item.StockNeedStop = true;
                }

                // TradeManager can be null; the cancel is then handled only through the flags set
                // above.
                if (TradeManager != null)
                {
                    foreach (var item in TradeManager)
                    {
                        item.OnCancel();
                    }
                }

                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ": 已撤销", HSLogLevel.Warn);

                OnShowStatus(true);

                ParentMonitor.LastTradeStatus = ATPortfolioTradeStatus.Default;

                // Snapshot unsubscription runs on a background task and is not awaited.
                Task.Factory.StartNew(UnsubcribeSnapshot);

            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and not rethrown, so steps after the
                // failing one are skipped without an error dialog.
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ": " + ex.Message, HSLogLevel.Warn);
            }
        }

        /// <summary>
        /// 手动换仓
        /// </summary>
        protected override void OnManual()
        {
            // Checks run in order: trading hours, an existing transfer in manual mode, buying or
            // selling, imported contracts, a checked target portfolio, a checked transfer result,
            // then click throttling.
            if (Utility.IsTradeTime() != true)
            {
                AlphaTrade.MessageBox.Show("目前为非交易时间无法进行手动换仓！",
                                            "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring && ParentMonitor.TradeMode == ATPortfolioTradeMode.Manual)
            {
                AlphaTrade.MessageBox.Show("行情正在换仓中, 无法进行手动换仓",
                                             "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if ((ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Selling) &&
                ParentMonitor.TabItemStatus == ATPortfolioTradeStatus.Transferring)
            {
                string tradeStatus = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("组合正在进行" + tradeStatus + "，行情监控无法进行手动换仓",
                                             "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (AlphaTrade.ContractCodes == null || AlphaTrade.ContractCodes.Count == 0)
            {
                AlphaTrade.MessageBox.Show("请先选择并导入合约！",
                                            "警告", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // IsUpdateSnapshot is cleared only on these two failures, not on the checks above
            // them.
            if (TargetPortfolio == null)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("请先验算目标组合", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (TargetMonitorItems.Count == 0)
            {
                IsUpdateSnapshot = false;
                AlphaTrade.MessageBox.Show("请先验算换仓结果", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Example: after an accepted click at t, a click at t+2 s gives 2 seconds and is
            // refused, and one at t+4 s is accepted.
            NewEntrustDateTime = DateTime.Now;
            var TimeSpan = NewEntrustDateTime.Subtract(OldEntrustDateTime);

            if (TimeSpan.TotalSeconds <= 3)
            {
                AlphaTrade.MessageBox.Show("不可频繁点击执行按钮",
                                            "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // OldEntrustDateTime moves only on an accepted click, so refused clicks do not push
            // the window forward.
            OldEntrustDateTime = NewEntrustDateTime;
            // When a full withdraw is needed, orders are placed only after the withdraw and
            // replanning finish and CallBack sees true; otherwise orders are placed right away on
            // the calling thread.
            if (NeedTotalWithdraw())
            {
                Task.Factory.StartNew(TransferTotalWithdraw).ContinueWith(CallBack);
            }
            else
            {
                ManualOrder();
            }
        }

        /// <summary>
        /// 换仓全撤单，撤单结束后重新计算计划
        /// </summary>
        private bool TransferTotalWithdraw()
        {
            // The argument to ManualTaskEntrustEnd has no effect on its result in the shown code.
            return ManualTaskEntrustEnd(false);
        }

        /// <summary>
        /// 全撤结束后，计划可以满足对冲时继续下单
        /// </summary>
        private void CallBack(Task<bool> task)
        {
            // task.Result rethrows any exception from the withdraw task, wrapped in an
            // AggregateException, inside this continuation.
            if (task.Result)
            {
                ManualOrder();
            }
        }

        /// <summary>
        /// 行情监控手动执行
        /// </summary>
        public override void ManualOrder()
        {
            // Only the buying and selling monitors' items are zeroed; the sell and target lists
            // used below keep their plans.
            ResetParams();

            ParentMonitor.LastTradeStatus = ParentMonitor.TabItemStatus;
            // Both TargetValue fields are set to -1 and both monitors are marked for
            // recalculation, while the transfer monitor is not.
            ParentMonitor.BuyingMonitor.TargetValue = -1;
            ParentMonitor.SellingMonitor.TargetValue = -1;
            ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            ParentMonitor.TransferringMonitor.IsNeedCalculate = false;
            ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Transferring;

            if (ParentMonitor.LastTradeStatus != ParentMonitor.TabItemStatus)
            {
                IsFirstStart = true;
            }

            // ClearTransferMonitor runs once per first start; OnClear sets the flag again.
            if (IsFirstStart)
            {
                ClearTransferMonitor();
                IsFirstStart = false;
            }

            //计算买入和卖出组合的市值
            UpdateIndex();

            // Runs after UpdateIndex so the exposure uses the market value just computed.
            CalculateExposure();

            //源头组合的交易参数
            var sellPortfolio = AlphaTrade.PortfolioManager.Portfolios.Where(item => item.Id == ParentMonitor.Id).FirstOrDefault();

            // Sell plans are worked out from the source portfolio before its settings are copied
            // onto the items.
            CalculateSellPlanNumber(sellPortfolio);
            foreach (var item in SellMonitorItems)
            {
                // Items with a zero plan keep their previous settings but are still passed to
                // ManualOrder with the rest of the list.
                if (item.PlanAmount == 0)
                {
                    continue;
                }

                item.PriceSetting = sellPortfolio.PriceSetting;
                item.OtherSetting = sellPortfolio.OtherSetting;
                item.AlgorithmSetting = sellPortfolio.AlgorithmSetting;
                item.AmountSetting = sellPortfolio.AmountSetting;
            }

            //执行并下单源头组合
            ManualOrder(SellMonitorItems.ToList());

            //目标组合的交易参数
            var targetPortfolio = AlphaTrade.PortfolioManager.Portfolios.Where(item => item.Id == TargetPortfolio.Id).FirstOrDefault();

            // Target items take their trading settings from the target portfolio's entry in
            // PortfolioManager, not from the source portfolio.
            foreach (var item in TargetMonitorItems)
            {
                if (item.PlanAmount == 0)
                {
                    continue;
                }

                item.PriceSetting = targetPortfolio.PriceSetting;
                item.OtherSetting = targetPortfolio.OtherSetting;
                item.AlgorithmSetting = targetPortfolio.AlgorithmSetting;
                item.AmountSetting = targetPortfolio.AmountSetting;
            }

            //执行买入到换入组合的股票
            ManualOrder(TargetMonitorItems.ToList());
        }
        /// <summary>
        /// 换仓监控清除
        /// </summary>
        protected override void OnClear()
        {
            // Pending requests and entrusts are dropped before the monitors are cleared.
            UnHandledRequests.Clear();
            Entrusts.Clear();

            IsFirstStart = true;
            ParentMonitor.Progress = 0;
            // TargetPortfolio must be set here, or this line throws.
            ParentMonitor.TransferringMonitor.TargetPortfolio.Progress = 0;

            //清除买入和卖空数据
            ClearBuyMonitor();
            ClearSellMonitor();

            //清除换仓数据
            ClearTransferMonitor();

            //初始化组合对冲的投资品种信息
            ParentMonitor.HedgingMonitorItem.SellData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.SellData);
            // Hedging data for selling, buying and transfer is each rebuilt from its previous
            // instance, and SetHedgingData is then called once for each of the three statuses.
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            ParentMonitor.TransferringMonitor.IsNeedCalculate = true;

            ParentMonitor.HedgingMonitorItem.BuyData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.BuyData);
            ParentMonitor.HedgingMonitorItem.TransferData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.TransferData);

            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);
        }

        /// <summary>
        /// 行情监控手动换仓全撤结束
        /// </summary>
        /// <param name="IsCancel"></param>
        /// <returns></returns>
        public bool ManualTaskEntrustEnd(bool IsCancel)
        {
            // An exception from the withdraw is swallowed, so replanning goes ahead even if the
            // withdraw failed.
            try
            {
                //换仓全撤单
                TotoalWithdraw();
            }
            catch
            {
            }

            // Kept false while the plans are rebuilt and set back to true only after the hedge
            // plan is updated.
            IsUpdateSnapshot = false;


            // Enumerable.First throws if PortfolioManager has no portfolio with the parent's id.
            var atPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(item => item.Id == ParentMonitor.Id);

            // OnClear has to come first, because it resets the hedging data that the plan
            // calculations below fill in again.
            OnClear();
            CalculateSellPlanNumber(atPortfolio);

            InitSellData();

            //更新源头投资组合计划交易数量
            CalculateTransferAmount();


            //更新换仓投资组合计划交易数量
            ParentMonitor.HedgingMonitorItem.CalculateTranferPlanAmount(this);

            IsUpdateSnapshot = true;
            
            // Returns false when hedging cannot be satisfied, which stops CallBack from placing
            // orders; IsUpdateSnapshot stays true either way.
            if (!ParentMonitor.HedgingMonitorItem.CanStartOrder())
            {
                ((QCControl)ParentMonitor.Container).MessageBox.Show("对冲无法满足，手动换仓取消!", "系统警告", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 初始化换仓投资组合数据
        /// </summary>
        private void InitTransferData()
        {
            // TargetPortfolio is reset only when both it and TargetMonitorItems are non-null.
            ParentMonitor.TargetValue = 0;

            // TargetPortfolio is only dereferenced when it is set, both inside this block and
            // after it.
            if (TargetMonitorItems != null && TargetPortfolio != null)
            {

                TargetPortfolio.IsTrading = false;
                ParentMonitor.IsShowPosition = false;
                TargetPortfolio.Progress = 0;
                TargetPortfolio.BuyingMonitor.BuyWithDrawIsShow = true;
                TargetPortfolio.SellingMonitor.SellWithDrawIsShow = true;
                TargetPortfolio.TransferringMonitor.TransferTimeIsShow = true;

                TargetPortfolio.TradeStatus = ATPortfolioTradeStatus.Default;

            }

            // The parent is reset whether or not a target exists, so a cancel always returns it to
            // Default with zero progress.
            ParentMonitor.IsTrading = false;
            ParentMonitor.Progress = 0;
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;
            if (TargetPortfolio != null)
            {
                TargetPortfolio.TradeStatus = ATPortfolioTradeStatus.Default;
            }

            ParentMonitor.IsShowPosition = false;
            ParentMonitor.IsTradeChangeStatus = true;
            ParentMonitor.BuyingMonitor.BuyWithDrawIsShow = true;
            ParentMonitor.SellingMonitor.SellWithDrawIsShow = true;
            ParentMonitor.TransferringMonitor.TransferTimeIsShow = true;

            //停止目标投资组合的对冲中心
            ParentMonitor.HedgingMonitorItem.StopHedgingMonitor();

            // The transfer data is rebuilt after StopHedgingMonitor, so the buy portfolio below
            // receives the new instance.
            ParentMonitor.HedgingMonitorItem.TransferData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.TransferData);

            // The buy portfolio is looked up by id in PortfolioMonitorRegion; if no item matches,
            // nothing is reset on the buy side.
            if (ParentMonitor.TransferringMonitor.BuyPortfolio != null)
            {
                var buyPortfolio = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(item => item.Id == ParentMonitor.TransferringMonitor.BuyPortfolio.Id).FirstOrDefault();
                if (buyPortfolio != null)
                {
                    // The buy portfolio gets its own ATHegdingData built from the parent's rebuilt
                    // transfer data, and its status and display flags are reset in the same way as
                    // the parent's.
                    buyPortfolio.HedgingMonitorItem.TransferData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.TransferData);
                    buyPortfolio.TradeStatus = ATPortfolioTradeStatus.Default;
                    buyPortfolio.IsTradeChangeStatus = true;
                    buyPortfolio.TransferringMonitor.TransferTimeIsShow = true;
                    buyPortfolio.IsShowPosition = false;
                }

            }
        }

        /// <summary>
        /// 初始化参数 初始货Entrust和ATTradingItmes
        /// </summary>
        private void ResetParams()
        {
            // Zeroes the plan, order, fill and progress fields of every buying and selling item,
            // so ManualOrder starts both sides from nothing.
            SetParams(ParentMonitor.BuyingMonitor.MonitorItems);
            SetParams(ParentMonitor.SellingMonitor.MonitorItems);
        }

        /// <summary>
        /// Shared by both monitors in ResetParams; it changes the existing items in place and keeps
        /// the collection itself.
        /// </summary>
        private void SetParams(ObservableCollection<ATTradeMonitorItem> monitorItems)
        {
            foreach (var monitorItem in monitorItems)
            {
                monitorItem.PlanAmount = 0;
                monitorItem.OrderAmount = 0;
                monitorItem.RemainAmount = 0;
                monitorItem.ReplenishAmount = 0;
                monitorItem.BusinessAmount = 0;
                monitorItem.BusinessBalance = 0;
                monitorItem.BusinessPrice = 0;
                monitorItem.OverlapAmount = 0;
                monitorItem.Progress = 0;
            }
        }

        /// <summary>
        /// Resets one item's nine fields to the same values as SetParams does for a whole list.
        /// </summary>
        private void ResetParams(ATTradeMonitorItem monitorItem)
        {
            monitorItem.PlanAmount = 0;
            monitorItem.OrderAmount = 0;
            monitorItem.RemainAmount = 0;
            monitorItem.ReplenishAmount = 0;
            monitorItem.BusinessAmount = 0;
            monitorItem.BusinessBalance = 0;
            monitorItem.BusinessPrice = 0;
            monitorItem.OverlapAmount = 0;
            monitorItem.Progress = 0;
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="item"></param>
        protected override void UpdateProgress(ATTradeMonitorItem item)
        {
            // Item progress is filled amount divided by plan, for example 250 of 1000 gives 0.25;
            // a zero plan leaves Progress unchanged.
            if (item.PlanAmount > 0)
            {
                item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
            }

            // Parent progress is worked out over all sell items, for example plans 2000 and 1000
            // with fills 1500 and 0 give 0.5; zero total plan leaves it unchanged.
            double OrderNumStandard = SellMonitorItems.Sum(monitorItem => monitorItem.PlanAmount);
            if (OrderNumStandard > 0)
            {
                double OrderNum = SellMonitorItems.Sum(monitorItem => monitorItem.BusinessAmount);
                ParentMonitor.Progress = OrderNum / OrderNumStandard;
            }
            // Target progress follows the same rule over TargetMonitorItems and is written to
            // TargetPortfolio.Progress.
            if (TargetMonitorItems != null)
            {
                double targetOrderStanard = TargetMonitorItems.Sum(monitorItem => monitorItem.PlanAmount);
                if (targetOrderStanard > 0)
                {
                    double targetOrder = TargetMonitorItems.Sum(monitorItem => monitorItem.BusinessAmount);
                    TargetPortfolio.Progress = targetOrder / targetOrderStanard;
                }
            }
        }
    }
}
