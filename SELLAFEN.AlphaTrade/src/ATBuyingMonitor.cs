/*
 * Runs the buy side of a portfolio's one-click trading panel and works on shared portfolio state
 * through ParentMonitor. Starting a buy puts the parent in Buying and resets the selling and
 * transferring monitors. Plan quantities flow from CalculatePlanAmount through CalculateBuyPlan to
 * CalculateBuyPlanAmount, which turns the target into per-stock amounts minus what is already
 * held. The cancel path and the target-edit path both withdraw orders on a background task and end
 * in ManualTaskEntrustEnd, which rebuilds the monitored stocks and hedge plan through
 * ClearHedging. The overrides decide from quote snapshots whether the spread is wide enough, what
 * buy price to use, and whether trigger conditions hold.
 */
using SELLAFEN.AlgoTrade;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using SELLAFEN.DataCenter;

using TORREBEX.Log;
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// 一键买入监控
    /// </summary>
    public class ATBuyingMonitor : ATTradeMonitor
    {
        private readonly object obj = new object();
        #region 显示测控属性
        /// <summary>
        /// Set false by InitStatus and true by OnStop and OnManualTaskCancel, so it flips with
        /// whether a buy run is active.
        /// </summary>
        public bool BuyWithDrawIsShow
        {
            get { return GetValue(() => BuyWithDrawIsShow); }
            set { SetValue(() => BuyWithDrawIsShow, value); }
        }
        #endregion

        #region 命令

        /// <summary>
        /// Buying needs the base checks to pass and the parent to be idle (Default) or already
        /// Buying, so while the parent is Selling or Transferring this panel cannot trade.
        /// </summary>
        protected override bool CanTrade()
        {
            if (base.CanTrade())
            { //模完成或输入禁用

                if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Default || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying)
                {   //模没有交易或买入
                        return true;    //允许买入
                }
            }

            return false;
        }

        protected override bool CanStop()
        {
            // Stop is offered only while the parent is trading and its status is Buying; a null
            // ParentMonitor yields false instead of throwing.
            if (ParentMonitor != null && (ParentMonitor.IsTrading && ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying)
                )
                return true;

            return false;
        }


        protected override bool CanCancel()
        {
            // Always allowed here because OnCancel itself refuses when the parent state forbids a
            // cancel.
            return true;
        }

        #endregion

        #region IAlphaMonitor 成员

        /// <summary>
        /// 初始化交易界面。
        /// </summary>
        protected override void InitStatus()
        {
            // Base initialisation runs first, then this panel and its sibling monitors are reset
            // for a new buy run.
            base.InitStatus();

            ParentMonitor.IsTradeChangeStatus = false;
            BuyWithDrawIsShow = false;
            // With IsNeedCalculate false, TabItemSwitch returns right after setting hedging data,
            // so a running buy is not recalculated, while the sibling monitors are set to
            // recalculate.
            IsNeedCalculate = false;

            ParentMonitor.SellingMonitor.TargetValue = -1;  //输入框可编辑
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            ParentMonitor.SellingMonitor.SellWithDrawIsShow = false;

            // The transferring monitor may be absent, unlike the selling monitor, which is used
            // without a null check.
            if (ParentMonitor.TransferringMonitor != null)
            {
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.TransferTimeIsShow = false;
                ParentMonitor.TransferringMonitor.TargetValue = -1;
            }

            // From here the parent is Buying, which CanStop requires and which makes TabItemSwitch
            // skip recalculation.
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Buying;
            ParentMonitor.IsShowPosition = true;
        }
        /// <summary>
        /// 判断买卖价差是否达到设定价差
        /// </summary>
        /// <param name="item"></param>
        /// <param name="snapshot"></param>
        protected override bool IsOverSpread(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            //买指令：如果(卖一价-买一价)/最新现价>价差，则股票指令状态为买
            if (item.StockStatus == StockStatus.Focusing)
            {
                // With no spread configured the check does not apply and the method returns false.
                if (item.PriceSetting.BuyPriceSet.PriceSpread != null)
                {
                    // Only the first level of each side of the book is used.
                    double yiSellPrice = (double)snapshot.OfferInfos[0].Price;  //卖一价
                    double yiBuyPrice = (double)snapshot.BidInfos[0].Price;     //买一价
                    double lastPrice = (double)snapshot.LastPrice;       //最新价
                    // A zero price means no quote on that side, so the up limit stands in for the
                    // ask and the down limit for the bid; this widens the computed spread.
                    if (yiSellPrice == 0) yiSellPrice = (double)snapshot.UpPrice;
                    if (yiBuyPrice == 0) yiBuyPrice = (double)snapshot.DownPrice;
                    // Spread is the ask-bid gap as a fraction of the last price: ask 10.05, bid
                    // 10.00, last 10.02 gives about 0.005. A zero last price gives no spread, so
                    // the item is not marked.
                    if (lastPrice == 0) return false;
                    double spValue = (yiSellPrice - yiBuyPrice) / lastPrice;
                    // The comparison is inclusive, so a spread equal to the setting counts as
                    // reached.
                    if (spValue >= (double)item.PriceSetting.BuyPriceSet.PriceSpread)
                    {
                        return true;
                    }
                }
            }

            // Items not in the Focusing state are never reported as over the spread.
            return false;

        }
        /// <summary>
        /// 点击委托价格
        /// </summary>
        /// <param name="item"></param>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        protected override double GetSpreadPrice(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            CommissionType PriceType = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceType;   //价格类型
            // The configured price type is mapped to a handicap level for a buy, and that level's
            // price is read from the snapshot.
            double bPrice = QuoteHelper.GetHandicapPrice(snapshot, ArbitrageHelper.GetHandicpByEntrustBs(PriceType, EntrustBS.Buy), EntrustBS.Buy);
            OffsetType PriceOffsetType = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffsetType;   //价格偏移方式
            double Offset = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffset;   //价格偏移
            double PriceTick = QuoteHelper.GetPriceTick(item.MarketCode);   //价格最小单位
            // A percentage offset is stored as a whole number, so a setting of 0.5 becomes 0.005
            // before it reaches OffsetPrice.
            if (PriceOffsetType == OffsetType.百分比)
            {
                Offset = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffset / 100;
            }
            // The offset is applied to the snapshot's price at the level that the price type gives a
            // buy, and the result is what gets returned.
            QuoteHelper.OffsetPrice(ref bPrice, EntrustBS.Buy, PriceOffsetType, Offset, PriceTick);

            return bPrice;
        }
        protected override void OnCancel()
        {
            // A cancel is refused while the parent is Selling or Transferring, and IsTrading
            // supplies the status text for the message.
            if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Selling || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
            {//卖出或者调仓
                string TradingStatus = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("当前程序处于" + TradingStatus + "状态，不能执行“一键撤单”操作！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // While a buy run is still trading it must be stopped first, so the cancel is refused.
            if (ParentMonitor.IsTrading)
            {
                AlphaTrade.MessageBox.Show("正在交易，不能撤消交易！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }
            var result = AlphaTrade.MessageBox.Show("确定要执行“一键撤单”吗？", "确认执行", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    //买委托全部撤单（其他委托正常撤） 
                    foreach (var item in MonitorItems)
                    {
                        // Every item and the monitor as a whole are flagged to stop before any
                        // withdrawal starts.
                        item.StockNeedStop = true;
                    }
                    AllStockNeedStop = true;
                    FuOne();
                    AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + "一键撤单", HSLogLevel.Information);

                    // The busy status is shown here, and ManualTaskEntrustEnd turns it off when
                    // the background work ends.
                    OnShowStatus(true);
                    // Withdrawal, futures cancel and the final cleanup run in this order on a
                    // worker thread.
                    Task.Factory.StartNew(() =>
                    {
                        ManualWithdraw();

                        FutureCancel();
                        //撤消资金足额监控
                        ManualTaskEntrustEnd(true);
                    });
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 停止交易
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop(); 

            BuyWithDrawIsShow = true;
        }
        #endregion

        #region 业务方法
        /// <summary>
        /// 手动撤单后任务完成
        /// </summary>
        public bool ManualTaskEntrustEnd(bool IsCancel)
        {
            // Failures in TotoalWithdraw are swallowed so that the status reset and the cleanup
            // below still run.
            try
            {
                TotoalWithdraw();
            }
            catch
            { }
            OnShowStatus(false);
            // A user cancel (true) returns the parent to Default through OnManualTaskCancel; a
            // target change (false) only clears the items.
            if (IsCancel)
            {
                OnManualTaskCancel();
            }
            else
            {
                OnClear();

            }

            {
                // Both paths rebuild the monitored stocks and hedge plan, and the result of that
                // rebuild is what this method returns.
                if (!ClearHedging())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 手动取消后任务完成
        /// </summary>
        private  void OnManualTaskCancel()
        {
            // With the target at 0, the ClearHedging that follows computes a plan amount of 0 for
            // every stock.
            ParentMonitor.TargetValue = 0;

            OnClear();
            ParentMonitor.IsTrading = false;
            ParentMonitor.IsTradeChangeStatus = true;
            BuyWithDrawIsShow = true;   //显示买入“撤”按扭

            ParentMonitor.SellingMonitor.SellWithDrawIsShow = true; //显示卖出“撤”按扭

            if (ParentMonitor.TransferringMonitor != null)
            {
                ParentMonitor.TransferringMonitor.TransferTimeIsShow = true;    //显示调仓“撤”按扭

            }

            // Back in Default, CanTrade here passes again and TabItemSwitch may recalculate on the
            // next switch.
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;
            ParentMonitor.IsShowPosition = false;   //隐藏持仓
            ParentMonitor.HedgingMonitorItem.StopHedgingMonitor();

            // The hedging monitor is stopped first, and its buy data is then replaced by a new
            // ATHegdingData built from the old one.
            ParentMonitor.HedgingMonitorItem.BuyData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.BuyData);
            
        }
        #endregion

        #region 目标市值输入框失去焦点事件
        /// <summary>
        /// 目标市值输入框失去焦点
        /// </summary>
        [JsonIgnore]
        public ICommand BuyLostFocusCommand
        {
            get 
            {
                // Each read of the property creates a new RelayCommand.
                return new RelayCommand(() => BuyLostFocus());
            }
        }

        public void BuyLostFocus()
        {
            // TargetValue and TargetType on this panel hold the values last applied, so if the
            // parent still has them nothing was edited.
            if (TargetValue == ParentMonitor.TargetValue&&TargetType==ParentMonitor.TargetType)
            {
                //避免失去焦点时，改值多次重置行数据
                return;
            }

            // First throws if no portfolio has the parent's Id.
            ATPortfolio aTPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(x => x.Id == ParentMonitor.Id);

            // On failure the stored values are not updated, so the next focus loss tries again.
            if (!CalculateTotalMarketValue(aTPortfolio))
            {
                return;
            }

            if (TargetValue != ParentMonitor.TargetValue || TargetType != ParentMonitor.TargetType)
            {
                OnShowStatus(true);

                // The withdraw-and-rebuild sequence runs on a worker thread, and the call returns
                // at once.
                Task.Factory.StartNew(() =>

                {
                    CheckLostFocus();

                });
            }
              
            // The applied values are recorded immediately, before the background work finishes.
            TargetValue = ParentMonitor.TargetValue;
            TargetType = ParentMonitor.TargetType;

        }

        /// <summary>
        /// 根据当前交易状态切换到买入面板
        /// </summary>
        /// <param name="status">当前交易状态</param>
        /// <param name="CurrentTradeStatus">面板交易状态</param>
        public void TabItemSwitch(ATPortfolioTradeStatus? status = null, ATPortfolioTradeStatus CurrentTradeStatus = ATPortfolioTradeStatus.Buying)
        {
            // Hedging data is set for Buying on every switch, even when nothing is recalculated.
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);

            if (!IsNeedCalculate)
                return;

            //设置目标市值
            TargetValue = ParentMonitor.TargetValue;
            // Because of operator precedence, the skip below happens when status equals the panel
            // status, or when the parent is already Buying; for example, status Selling with the
            // parent in Default leads to a recalculation.
            TargetType = ParentMonitor.TargetType;

            //判断从“买入”状态，切换到“卖出”、“调仓”状态后，再重新切换到“买入”状态时，是否重新计算计划买入数量。
            if (status != null && status == CurrentTradeStatus ||
                ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Buying)
                return;

            ATPortfolio aTPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(x => x.Id == ParentMonitor.Id);

            if (!CalculatePlanAmount(aTPortfolio))
            {
                return;
            }

            // With no monitored stocks there is nothing to hedge, so the hedge plan is left as it
            // was.
            if (MonitorItems.Count == 0)
                return;

            ParentMonitor.HedgingMonitorItem.CalculatePlanAmount(this);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);
        }
        #endregion

        protected override bool CheckLostFocus()
        {
            // Runs the same sequence as a user cancel but ends with IsCancel false, so the parent
            // keeps its trade status.
            OnShowStatus(true);
            ManualWithdraw();
            FutureCancel();
            if (!ManualTaskEntrustEnd(false))
            {
                return false;
            }

            return true;
        }
        #region 买入任务
        /// <summary>
        /// 清空原来的监控股票，生成对冲监控股票
        /// </summary>
        public bool ClearHedging()
        {
            // First throws if the portfolio is missing; the items are cleared before the plan is
            // recomputed.
            ATPortfolio aTPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(x => x.Id == ParentMonitor.Id);
            OnClear();
            if (!CalculatePlanAmount(aTPortfolio))
            {
                return false;
            }

            // An empty plan counts as a failure, so callers such as ManualTaskEntrustEnd report
            // false.
            if (MonitorItems.Count == 0)
            {
                return false;
            }

            ParentMonitor.HedgingMonitorItem.CalculatePlanAmount(this);
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);
            // If the hedging item refuses to start orders, a stop message is shown and the rebuild
            // fails.
            if (!ParentMonitor.HedgingMonitorItem.CanStartOrder())
            {
                ((QCControl)ParentMonitor.Container).MessageBox.Show("交易方案中的沪深300，股指期货的持仓不能全为0！", "提示", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            // The hedging item's status is reset to Default only when every check above has
            // passed.
            ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Default;

            return true;
        }

        /// <summary>
        /// 计算计划买入数量
        /// </summary>
        public bool CalculatePlanAmount(ATPortfolio aTPortfolio)
        {
            ATPortfolioMonitorItem pmItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                .Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            // If the portfolio is not in the monitor region, no plan is computed and the method
            // still returns true.
            if (pmItem != null)
            {
                double hdValue = pmItem.PortfolioPositions.Sum(p => p.BasePrice * p.HoldAmount);


                double targetValue = ParentMonitor.TargetValue;
                // In 市值占比 mode the parent's TargetValue is a ratio of the portfolio's value:
                // details worth 1,000,000 with a ratio of 0.5 give 500,000.
                if (ParentMonitor.TargetType == TargetType.市值占比)
                {
                    double totalMarketValue = aTPortfolio.Details.Sum(a => a.Amount * a.BasePrice);        //当前买入组合的预估市值
                    targetValue = totalMarketValue * ParentMonitor.TargetValue;      //目标市值
                }
                // CalculateBuyPlan always returns true and hands the work to
                // CalculateBuyPlanAmount, which reads ParentMonitor.TargetValue itself.
                if (!CalculateBuyPlan(aTPortfolio, targetValue, hdValue))
                {
                    return false;
                }
            }
            return true;
        }

        private bool CalculateBuyPlan(ATPortfolio aTPortfolio, double targetValue, double holdValue)
        {
            CalculateBuyPlanAmount(aTPortfolio);
            return true;
        }
        /// <summary>
        /// 重新计算计划买入数量和计划买入市值
        /// </summary>
        public void CalculateBuyPlanAmount(ATPortfolio aTPortfolio)
        {
            // Callers in this class reach this method only after finding pmItem non-null, and it
            // is dereferenced for every item below.
            ATPortfolioMonitorItem pmItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                      .Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            ClearBuyMonitor();

            if (ParentMonitor.TargetType == TargetType.市值占比)
            {
                foreach (var item in MonitorItems)
                {
                    item.OrderAmount = 0;
                    ATPortfolioDetail parcel = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();

                    // Here the target is a ratio applied to each detail's Amount: a ratio of 0.5
                    // with an Amount of 2,000 gives 1,000, which Utility.Round then adjusts using
                    // the item's RoundType and 100.
                    double candoMarketValue = ParentMonitor.TargetValue * parcel.Amount;
                    int candoAmount = Utility.Round(candoMarketValue, item.RoundType, 100);

                    // First throws unless every monitored stock has a position entry, and the
                    // target amount is written back onto that position.
                    ATPortfolioPosition position = pmItem.PortfolioPositions.Where(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode).First();     //持仓
                    position.TargetAmount = candoAmount;
                    int holdAmount = position.HoldAmount;       //股票持仓数

                    // Only the shortfall is bought: a target of 1,000 with 600 held plans 400, and
                    // 1,200 held plans 0, never a negative amount.
                    if (candoAmount > holdAmount)
                    {
                        item.PlanAmount = candoAmount - holdAmount;
                    }
                    else
                    {
                        item.PlanAmount = 0;
                    }
                    item.RemainAmount = item.PlanAmount;
                    // Progress is the traded share of the plan, for example 200 of 400 gives 0.5;
                    // with a plan of 0 it is left unchanged, which avoids dividing by zero.
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }
                }
            }
            else
            {
                foreach (var item in MonitorItems)
                {

                    item.OrderAmount = 0;
                    ATPortfolioDetail parcel = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();

                    // Here the target is money: a weight of 0.1 of 1,000,000 gives 100,000, which
                    // is passed with the detail's BasePrice to the Round overload to get a share
                    // amount.
                    double candoMarketValue = parcel.Weight * ParentMonitor.TargetValue;
                    double price = parcel.BasePrice;
                    int candoAmount = Utility.Round(candoMarketValue, price, item.RoundType, 100);

                    ATPortfolioPosition position = pmItem.PortfolioPositions.Where(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode).First();     //持仓
                    position.TargetAmount = candoAmount;
                    int holdAmount = position.HoldAmount;       //股票持仓数

                    if (candoAmount > holdAmount)
                    {
                        item.PlanAmount = candoAmount - holdAmount;
                    }
                    else
                    {
                        item.PlanAmount = 0;
                    }
                    item.RemainAmount = item.PlanAmount;
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount /(double)item.PlanAmount ;
                    }
                }
            }

        }


        protected override void ValidTriggerCondition(ATTradeMonitorItem item)
        {

            // Base validation runs first, and then the buy-specific index and deviation checks can
            // reset IsTriggered.
            base.ValidTriggerCondition(item);

            double lastPrice;
            double deviation;
            //判断指数
            if (item.TriggerSetting.BuyTriggerSet.EnableIndexPrice)
            {
                //获取指数的最新价
                lastPrice = QuoteHelper.GetLastPrice(item.TriggerSetting.BuyTriggerSet.Index.IndexCode, item.TriggerSetting.BuyTriggerSet.Index.MarketCode);
                // A zero index price is taken as no quote, so the item stays untriggered.
                if (lastPrice == 0)
                {    //指数股是否下载
                    item.IsTriggered = false;
                    return;
                }
                // Both bounds are inclusive, so a price equal to the minimum or the maximum
                // passes.
                if (lastPrice < item.TriggerSetting.BuyTriggerSet.IndexPriceMinimum ||
                    lastPrice > item.TriggerSetting.BuyTriggerSet.IndexPriceMaximum)
                {
                    item.IsTriggered = false;
                    return;
                }
                item.IsTriggered = true;
            }
            if (item.TriggerSetting.BuyTriggerSet.EnableDeviation)
            {
                //获取指数的偏离度
                deviation = (double)ParentMonitor.InitTimeSharingWireData.LastOrDefault().Value / 100;
                if (deviation < item.TriggerSetting.BuyTriggerSet.DeviationMinimum ||
                    deviation > item.TriggerSetting.BuyTriggerSet.DeviationMaximum)
                {
                    item.IsTriggered = false;
                    return;
                }
                item.IsTriggered = true;
            }
            // Reaching here means every enabled check passed, or none is enabled, so the item is
            // triggered and the trigger time and current traded volume are recorded.
            item.IsTriggered = true;
            item.TriggerTime = DateTime.Now;
            item.TotalBusinessAmount = QuoteHelper.GetBusinessAmount(item.StockCode, item.MarketCode);
        }
        #endregion
    }
}
