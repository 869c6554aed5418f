/*
 * Drives the selling leg of a portfolio trade. It gates start, stop and cancel on the parent
 * monitor's shared trade status, works out each stock's planned sell quantity from a target value,
 * and resets the sibling buying, transferring and hedging monitors when the sell task ends. A
 * target edit arrives through SellLostFocus, which queues CheckLostFocus on a background task to
 * withdraw open orders and then calls ManualTaskEntrustEnd. Cancel runs the same withdraw sequence
 * but ends with a full reset. CalculatePlanAmount derives a cash target and hands it to
 * CalculateSellPlanAmount, and ClearHedging then feeds that plan to the hedging item.
 */
using DevExpress.Xpf.Core;
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.AlphaTrade
{
    public class ATSellingMonitor : ATTradeMonitor
    {
        private readonly object lockObject = new object();
        /// <summary>
        /// Stored through the expression-keyed GetValue/SetValue property bag. InitStatus sets it
        /// to false, while OnStop and WithClear set it to true.
        /// </summary>
        public bool SellWithDrawIsShow
        {
            get { return GetValue(() => SellWithDrawIsShow); }
            set { SetValue(() => SellWithDrawIsShow, value); }
        }

        /// <summary>
        /// Selling may start only when the base check passes and the shared status is Default or
        /// already Selling, so it cannot start while the buying or transferring leg holds the
        /// status.
        /// </summary>
        protected override bool CanTrade()
        {
            return base.CanTrade() && (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Default || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Selling);
        }

        /// <summary>
        /// Stop is offered only while the parent is trading and the shared status is Selling. A
        /// null parent yields false instead of throwing.
        /// </summary>
        protected override bool CanStop()
        {
            return ParentMonitor != null && ParentMonitor.IsTrading && ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Selling;
        }

        /// <summary>
        /// Cancel is always offered; OnCancel decides through its prompts whether the sell task
        /// actually ends.
        /// </summary>
        protected override bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Claims the shared status for selling and tells the other legs to recalculate. Buying
        /// gets TargetValue -1 and IsNeedCalculate true, both withdraw toggles are hidden, and the
        /// transferring monitor gets the same treatment when it exists. This monitor's own
        /// IsNeedCalculate goes false, so TabItemSwitch stops rebuilding its plan during the trade.
        /// </summary>
        protected override void InitStatus()
        {
            base.InitStatus();
            IsNeedCalculate = false;
            ParentMonitor.BuyingMonitor.TargetValue = -1;
            ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Selling;
            ParentMonitor.IsShowPosition = true;
            ParentMonitor.IsTradeChangeStatus = false;
            ParentMonitor.SellingMonitor.SellWithDrawIsShow = false;
            ParentMonitor.BuyingMonitor.BuyWithDrawIsShow = false;
            if (ParentMonitor.TransferringMonitor != null)
            {
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.TransferTimeIsShow = false;
                ParentMonitor.TransferringMonitor.TargetValue = -1;
            }
        }

        /// <summary>
        /// Withdrawal is allowed for every item except one whose StockStatus is ProcessingOver.
        /// </summary>
        protected override bool AllowWithdraw(ATTradeMonitorItem item)
        {
            return item.StockStatus != StockStatus.ProcessingOver;
        }

        protected override void OnCancel()
        {
            // There are three outcomes. If the buying or transferring leg holds the shared status,
            // the message names that leg and asks the user to stop it first. If selling is still
            // trading, the user is asked to stop it first. Otherwise the user must confirm ending
            // the task.
            if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying|| ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
            {
                var AStatus = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("请先终止"+AStatus+"监控，然后再结束卖出任务", "交易提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (ParentMonitor.IsTrading)
            {
                AlphaTrade.MessageBox.Show("请先终止卖出监控，然后再结束交易", "交易提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                var result = AlphaTrade.MessageBox.Show("是否要结束卖出任务？", "交易提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The stop flags are raised on the calling thread before the background
                        // task starts, so they are already set when the withdraw runs.
                        AllStockNeedStop = true;
                        FuOne();
                        foreach (var item in MonitorItems)
                        {
                            item.StockNeedStop = true;
                        }
                        AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + "：卖出已经结束下单，全部任务已经结束", HSLogLevel.Info);
                        // The busy indicator is turned on here and turned off again by
                        // ManualTaskEntrustEnd when the background work finishes.
                        OnShowStatus(true);
                        // Withdraws, cancels, and then calls ManualTaskEntrustEnd(true), which
                        // runs WithClear to return the whole portfolio to Default. The empty catch
                        // covers only the synchronous steps; an exception inside the task is not
                        // caught here.
                        Task.Factory.StartNew(() =>
                        {
                            ManualWithdraw();
                            FutureCancel();
                            ManualTaskEntrustEnd(true);
                        });
                    }
                    catch { }
                }
            }
        }

        protected override void OnStop()
        {
            // After the base stop, the sell withdraw toggle is shown again.
            base.OnStop();
            SellWithDrawIsShow = true;
        }

        /// <summary>
        /// Returns the portfolio to an idle state. It zeroes the parent target, clears this
        /// monitor, sets the status to Default, and shows the withdraw and transfer-time toggles
        /// again. It marks every leg for recalculation so the next TabItemSwitch rebuilds its plan.
        /// </summary>
        private void WithClear()
        {
            ParentMonitor.TargetValue = 0;
            OnClear();
            ClearSellMonitor();
            ParentMonitor.IsTrading = false;
            ParentMonitor.IsShowPosition = false;
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;
            ParentMonitor.BuyingMonitor.BuyWithDrawIsShow = true;
            ParentMonitor.SellingMonitor.SellWithDrawIsShow = true;
            ParentMonitor.IsTradeChangeStatus = true;
            if (ParentMonitor.TransferringMonitor != null)
            {
                ParentMonitor.TransferringMonitor.TransferTimeIsShow = true;
            }
            // Hedging is stopped before its data is replaced. Each of the three data sets is
            // rebuilt as a new ATHegdingData from the old one, then SetHedgingData refreshes each
            // status in turn.
            ParentMonitor.HedgingMonitorItem.StopHedgingMonitor();
            ParentMonitor.HedgingMonitorItem.SellData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.SellData);
            ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            if (ParentMonitor.TransferringMonitor != null)
            {
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
            }
            ParentMonitor.HedgingMonitorItem.BuyData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.BuyData);
            ParentMonitor.HedgingMonitorItem.TransferData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.TransferData);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);
        }

        /// <summary>
        /// A new RelayCommand is created on every read of this property. JsonIgnore keeps it out of
        /// serialized state.
        /// </summary>
        [JsonIgnore]
        public ICommand SellLostFocusCommand => new RelayCommand(() => SellLostFocus());

        /// <summary>
        ///目标市值更新涉及到计算问题
        /// </summary>
        public void SellLostFocus()
        {
            // Runs when the target editor loses focus. Nothing happens when the local target and
            // type already match the parent's. Copying the parent's values at the end means a
            // later focus loss with unchanged input returns right here, even while the queued
            // CheckLostFocus is still running.
            if (TargetValue == ParentMonitor.TargetValue && TargetType == ParentMonitor.TargetType)
                return;
            // First throws InvalidOperationException when no portfolio has the parent's Id.
            var selectedPort = AlphaTrade.PortfolioManager.Portfolios.First(a => a.Id == ParentMonitor.Id);
            if (!CalculateTotalMarketValue(selectedPort))
                return;
            if (TargetValue != ParentMonitor.TargetValue || TargetType != ParentMonitor.TargetType)
            {
                OnShowStatus(true);
                Task.Factory.StartNew(() => CheckLostFocus());
            }
            TargetValue = ParentMonitor.TargetValue;
            TargetType = ParentMonitor.TargetType;
        }

        public void TabItemSwitch(ATPortfolioTradeStatus? status = null, ATPortfolioTradeStatus CurrentTradeStatus = ATPortfolioTradeStatus.Selling)
        {
            //对冲数据
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);
            // Hedging sell data is refreshed on every switch, but the plan is rebuilt only while
            // IsNeedCalculate is true. InitStatus clears that flag and WithClear sets it again.
            if (!IsNeedCalculate)
                return;

            TargetValue = ParentMonitor.TargetValue;
            TargetType = ParentMonitor.TargetType;
            // The plan is rebuilt only if the tab status is null or differs from
            // CurrentTradeStatus and the portfolio is not already selling. For example, status
            // Buying with a Default portfolio recalculates, while status Selling does not, so a
            // running sell keeps its plan.
            if ((status == null || status.Value != CurrentTradeStatus) && ParentMonitor.TradeStatus != ATPortfolioTradeStatus.Selling)
            {
                var selectedPort = AlphaTrade.PortfolioManager.Portfolios.First(a => a.Id == ParentMonitor.Id);
                if (!CalculatePlanAmount(selectedPort))
                    return;
                // With no items there is nothing to hedge, so the hedging plan is left untouched.
                if (MonitorItems.Count == 0)
                    return;
                ParentMonitor.HedgingMonitorItem.CalculatePlanAmount(this);
                ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);
            }
        }

        /// <summary>
        /// Withdraws and cancels, then ends with OnClear through ManualTaskEntrustEnd(false), so
        /// the trade status is kept. It returns false when the hedging check in ClearHedging fails.
        /// </summary>
        protected override bool CheckLostFocus()
        {
            OnShowStatus(true);
            ManualWithdraw();
            FutureCancel();
            if (!ManualTaskEntrustEnd(false))
                return false;
            return true;
        }

        public bool ManualTaskEntrustEnd(bool IsCancel)
        {
            try
            {
                // Errors from the total withdraw are swallowed, so the busy indicator is still
                // turned off and the clearing step still runs.
                TotoalWithdraw();
            }
            catch { }
            OnShowStatus(false);
            // True resets the whole portfolio through WithClear; false clears only this monitor.
            // Either way the result comes from ClearHedging.
            if (IsCancel)
            {
                WithClear();
            }
            else
            {
                OnClear();
            }
            if (!ClearHedging())
            {
                return false;
            }
            return true;
        }

        public bool ClearHedging()
        {
            // Recomputes the sell plan, passes it to the hedging item and checks CanStartOrder. On
            // failure a message says the covered positions may not cover the sell hedge, and the
            // hedging item's tradeStatus is left unchanged. On success that status goes back to
            // Default.
            var selectedPort = AlphaTrade.PortfolioManager.Portfolios.First(a => a.Id == ParentMonitor.Id);
            if (!CalculatePlanAmount(selectedPort))
                return false;
            ParentMonitor.HedgingMonitorItem.CalculatePlanAmount(this);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);
            if (!ParentMonitor.HedgingMonitorItem.CanStartOrder())
            {
                ParentMonitor.Container.MessageBox.Show("当前备兑持仓可能无法覆盖卖出对冲持仓，无法使用对冲，请先调整对冲门槛", "交易提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Default;
            return true;
        }

        public bool CalculatePlanAmount(ATPortfolio aTPortfolio)
        {
            // If the portfolio is not listed in the monitor region, nothing is computed and the
            // method still returns true.
            var orderPort = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            if (orderPort != null)
            {
                // The value of current holdings is the sum of BasePrice times HoldAmount.
                double positionsum = orderPort.PortfolioPositions.Sum(p => p.BasePrice * p.HoldAmount);
                double targetvalue = ParentMonitor.TargetValue;
                // With CashPercent, TargetValue acts as a fraction of the portfolio details'
                // value. For example, details worth 1,000,000 with TargetValue 0.3 give a target
                // of 300,000. Otherwise TargetValue is used as an amount as it stands.
                if (ParentMonitor.TargetType == TargetType.CashPercent)
                {
                    targetvalue = aTPortfolio.Details.Sum(a => a.Amount * a.BasePrice) * ParentMonitor.TargetValue;
                }
                if (!TryCalculateSellPlanAmount(aTPortfolio, targetvalue, positionsum))
                {
                    return false;
                }
            }
            return true;
        }

        private bool TryCalculateSellPlanAmount(ATPortfolio aTPortfolio, double targetvalue, double positionsum)
        {
            // Returns true once the calculation finishes, so CalculatePlanAmount fails only if
            // this call throws.
            CalculateSellPlanAmount(aTPortfolio, targetvalue, positionsum);
            return true;
        }

        public void CalculateSellPlanAmount(ATPortfolio aTPortfolio, double targetvalue, double positionsum)
        {
            // Runs ClearSellMonitor, then sets OrderAmount to zero for each item before its plan
            // is recomputed.
            ClearSellMonitor();
            var orderPort = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            // With CashPercent, TargetValue times the detail's Amount is already a share count.
            // For example, 0.5 × 1,000 gives 500, and Utility.Round then applies the item's
            // RoundType with a lot of 100.
            if (ParentMonitor.TargetType == TargetType.CashPercent)
            {
                foreach (var item in MonitorItems)
                {
                    item.OrderAmount = 0;
                    var detail = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();
                    double detailMarketValue = ParentMonitor.TargetValue * detail.Amount;
                    int detailamount = Utility.Round(detailMarketValue, item.RoundType, 100);
                    var setDetail = orderPort.PortfolioPositions.Where(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode).First();
                    // The rounded target is written back to the portfolio position. A target above
                    // the holding plans no sale, so the plan never goes below zero.
                    setDetail.TargetAmount = detailamount;
                    int holdamount = setDetail.HoldAmount;
                    if (detailamount > holdamount)
                    {
                        item.PlanAmount = 0;
                    }
                    else
                    {
                        item.PlanAmount = holdamount - detailamount;
                    }
                    item.RemainAmount = item.PlanAmount;
                    if (item.PlanAmount != 0)
                    {
                        // Progress is traded quantity over plan. When the plan is zero, Progress
                        // is left as it was, which avoids a division by zero.
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }
                }
            }
            else
            {
                foreach (var item in MonitorItems)
                {
                    item.OrderAmount = 0;
                    var detail = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();
                    // Otherwise Weight × target gives money, which Utility.Round turns into shares
                    // using BasePrice. For example, 0.1 × 300,000 = 30,000 at a price of 10 gives
                    // 3,000 shares before rounding. A holding of 5,000 then plans 2,000.
                    double detailMarketValue = detail.Weight * targetvalue;
                    int detailamount = Utility.Round(detailMarketValue, detail.BasePrice, item.RoundType, 100);
                    var setDetail = orderPort.PortfolioPositions.Where(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode).First();
                    setDetail.TargetAmount = detailamount;
                    int holdamount = setDetail.HoldAmount;
                    if (detailamount > holdamount)
                    {
                        item.PlanAmount = 0;
                    }
                    else
                    {
                        item.PlanAmount = holdamount - detailamount;
                    }

                    item.RemainAmount = item.PlanAmount;
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }                   
                }
            }
        }

        private void StockHoldCheck()
        {
            string stocksvalue = "";
            foreach (var item in MonitorItems)
            {
                // Flags items whose plan exceeds HoldAmount plus BusinessAmount and collects them
                // into a single message.
                bool overholdFlag = item.PlanAmount > (item.HoldAmount + item.BusinessAmount);
                if (overholdFlag == true )
                {
                    stocksvalue += item.StockCode + "卖出计划量为" + item.PlanAmount.ToString() + ",持仓数量为" + (item.HoldAmount + item.BusinessAmount).ToString() + "--";
                }
            }
            if (stocksvalue == "")
                return;
            stocksvalue += "是否调整?";
            // The dialog has only an OK button, so the cap is applied whenever it returns OK. For
            // example, hold 600, business 200 and plan 1,000 become plan 800, with remain 800
            // minus ordered minus 200. The adjusted items are then copied to TempMonitorItems.
            var result = Container.MessageBox.Show(stocksvalue+"否：重新评估targetvalue，按EXCEL处理；是：按持仓数量卖出", "交易提示", MessageBoxButton.OK);
            if (result == MessageBoxResult.OK)
            {
                foreach (var item in MonitorItems)
                {
                    bool overholdFlag = item.PlanAmount > (item.HoldAmount + item.BusinessAmount);
                    if (overholdFlag == true)
                    {
                        item.PlanAmount = item.HoldAmount + item.BusinessAmount;
                        item.RemainAmount = item.PlanAmount - item.OrderAmount - item.BusinessAmount;
                    }
                }
                AEqualBObj(MonitorItems, TempMonitorItems);
            }
        }

        //保证卖出不超，卖出的不能超过可用股票数量
        private void SellStockCheck()
        {
            // Holdings are read from the option account, and items are matched by StockCode only.
            // A stock with no holding counts as zero available, so its whole plan is flagged.
            List<StockHoldInfoQueryResponse> stocksHold = SELLAFENContext.EntrustData.GetStockHoldInfos(Container.GetAccount(OptionGroupAccountType.Option), null);

            string stocksvalue = "";
            foreach (var item in MonitorItems)
            {
                var hq = stocksHold.Where(c => c.StockCode == item.StockCode).FirstOrDefault();
                int enableAmount = 0;
                if (hq != null )
                {
                    enableAmount = hq.EnableAmount;
                }
                bool overholdFlag = item.PlanAmount > enableAmount;
                if (overholdFlag == true)
                {
                    stocksvalue += item.StockCode + "卖出计划量为" + item.PlanAmount.ToString() + ",可卖出数量为" + enableAmount.ToString() + "--";
                }
            }
            if (stocksvalue == "")
                return;
            stocksvalue += "是否调整?";
            // On Yes, each flagged plan is capped at EnableAmount. Remain becomes plan minus
            // OverlapAmount minus BusinessAmount, and the items are copied to TempBMonitorItems.
            // On No, nothing changes.
            var result = Container.MessageBox.Show(stocksvalue + "是：按可卖出数量卖出；否：重新评估targetvalue，按EXCEL处理", "交易提示", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                foreach (var item in MonitorItems)
                {
                    var hq = stocksHold.Where(c => c.StockCode == item.StockCode).FirstOrDefault();
                    int enableAmount = 0;
                    if (hq != null)
                    {
                        enableAmount = hq.EnableAmount;
                    }
                    bool overholdFlag = item.PlanAmount > enableAmount;
                    if (overholdFlag == true)
                    {
                        item.PlanAmount = enableAmount;
                        item.RemainAmount = item.PlanAmount - item.OverlapAmount - item.BusinessAmount;
                    }
                }
                AEqualBObj(MonitorItems, TempBMonitorItems);
            }
        }
        private void ReviseGridHoldAmount(string stocksvalue)
        {
            // Shows the caller's text. On Yes, each plan is capped at HoldAmount alone, without
            // traded quantity, and remain is recomputed as in SellStockCheck. No copy to a temp
            // list is made.
            var result = AlphaTrade.MessageBox.Show(stocksvalue, "交易提示", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                foreach (var item in MonitorItems)
                {
                    bool overholdFlag = item.PlanAmount > item.HoldAmount;
                    if (overholdFlag == true)
                    {
                        item.PlanAmount = item.HoldAmount;
                        item.RemainAmount = item.PlanAmount - item.OverlapAmount - item.BusinessAmount;
                    }
                }
            }
        }
        protected override void ValidTriggerCondition(ATTradeMonitorItem item)
        {
            // Runs after the base checks. Each enabled band that fails sets IsTriggered to false
            // and returns early. If no band rejects, IsTriggered is set to true whatever the base
            // check left, and the trigger time and the quote's total traded amount are recorded.
            base.ValidTriggerCondition(item);
            //指数价格
            if (item.TriggerSetting.SellTriggerSet.EnableIndexPrice)
            {
                var currentPrice = QuoteHelper.GetLastPrice(item.TriggerSetting.SellTriggerSet.Index.IndexCode, item.TriggerSetting.SellTriggerSet.Index.MarketCode);
                // A zero price, meaning no quote is available, fails the trigger before the range
                // test.
                if (currentPrice == 0)
                {
                    item.IsTriggered = false;
                    return;
                }
                if (currentPrice < item.TriggerSetting.SellTriggerSet.IndexPriceMinimum || currentPrice > item.TriggerSetting.SellTriggerSet.IndexPriceMaximum)
                {
                    item.IsTriggered = false;
                    return;
                }
                item.IsTriggered = true;
            }
            //偏离度
            if (item.TriggerSetting.SellTriggerSet.EnableDeviation)
            {
                // The last time-sharing point is divided by 100 before the band test. For example,
                // 150 becomes 1.5, which is compared with DeviationMinimum and DeviationMaximum.
                var deviation = ParentMonitor.InitTimeSharingWireData.LastOrDefault().Value.Value / 100;
                if (deviation < item.TriggerSetting.SellTriggerSet.DeviationMinimum || deviation > item.TriggerSetting.SellTriggerSet.DeviationMaximum)
                {
                    item.IsTriggered = false;
                    return;
                }
                item.IsTriggered = true;
            }
            item.IsTriggered = true;
            item.TriggerTime = DateTime.Now;
            item.TotalBusinessAmount = QuoteHelper.GetBusinessAmount(item.StockCode, item.MarketCode);
        }
    }
}
