/*
 * Works out how many shares the sell side of a transfer should sell and moves transferred
 * quantities between the two portfolios' positions. It also gates and tracks the orders the
 * monitor places. All of it reads and writes the shared monitor items in
 * AlphaTrade.PortfolioMonitorRegion.MonitorItems, found by portfolio Id. CalculateSellPlanNumber
 * derives a target value and hands it to CalculateSellPlanAmount, which fills each sell item's
 * plan, remaining amount and progress. DoCalculation books each item's OverlapAmount as sold in
 * the parent portfolio and bought in the target portfolio, then UpdateTradeMonitorHoldAmount
 * pushes the changed positions into every buying, selling and transferring monitor of the buy and
 * sell portfolios.
 */
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELLAFEN.AlphaTrade
{
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        /// <summary>
        /// Returns false without side effects when no target items exist. While the parent is still
        /// Transferring, it withdraws manual orders first and then fails if ending the manual
        /// entrust task fails.
        /// </summary>
        public bool CheckTransferLostFocus()
        {
            if (TargetMonitorItems == null)
            {
                return false;
            }
            if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
            {
                ManualWithdraw();
                if (ManualTaskEntrustEnd(false) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Exits quietly if the parent portfolio has no monitor item, which is why
        /// CalculateSellPlanAmount can look the same item up without a check.
        /// </summary>
        public void CalculateSellPlanNumber(ATPortfolio aTPortfolio)
        {
            var aTPortfolioMonitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                   .Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            if (aTPortfolioMonitorItem == null)
            {
                return;
            }
            double positionSum = 0;
            // First throws if a detail stock has no position, so every detail must already have
            // one.
            foreach (var item in aTPortfolio.Details)
            {
                var position = aTPortfolioMonitorItem.PortfolioPositions.Where(a => a.StockCode == item.StockCode).First();
                positionSum += item.BasePrice * position.HoldAmount;
            }
            double targetvalue = ParentMonitor.TargetValue;
            // For Cash targets the passed value becomes the total detail Amount times TargetValue,
            // e.g. Amounts 1000 and 500 with TargetValue 2 give 3000.
            if (ParentMonitor.TargetType == TargetType.Cash)
            {
                targetvalue = aTPortfolio.Details.Sum(f => f.Amount) * ParentMonitor.TargetValue;
            }
            CalculateSellPlanAmount(aTPortfolio, targetvalue, positionSum);
        }



        public void CalculateSellPlanAmount(ATPortfolio aTPortfolio, double targetvalue, double positionsum)
        {
            // The transfer monitor is cleared before the sell items are recomputed.
            ClearTransferMonitor();
            var aTPortfolioMonitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                .Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
            // Both branches produce a target share count per stock and then apply the same plan
            // rule. Cash scales each detail Amount by TargetValue and ignores targetvalue. The
            // other branch prices the stock's weighted share of targetvalue.
            if (ParentMonitor.TargetType == TargetType.Cash)
            {
                foreach (var item in aTPortfolioMonitorItem.TransferringMonitor.SellMonitorItems)
                {
                    // OrderAmount is zeroed first, so the plan formulas below effectively use only
                    // BusinessAmount.
                    item.OrderAmount = 0;
                    var detail = aTPortfolio.Details.Where(a => a.StockCode == item.StockCode).FirstOrDefault();
                    double target = ParentMonitor.TargetValue * detail.Amount;
                    int planAmout = Utility.Round(target, item.RoundType, 100);
                    var position = aTPortfolioMonitorItem.PortfolioPositions.Where(a => a.StockCode == item.StockCode).First();
                    position.TargetAmount = planAmout;
                    int holdAmount = position.HoldAmount;
                    // If the target exceeds the holding, nothing remains to sell and the plan
                    // equals what was already dealt, so Progress comes out as 1 when that is
                    // non-zero.
                    if (planAmout > holdAmount)
                    {
                        item.PlanAmount = item.BusinessAmount + item.OrderAmount;
                    }
                    else
                    {
                        // Example: holding 1000, target 300, dealt 200 gives a plan of 500 still
                        // to sell.
                        item.PlanAmount = holdAmount - planAmout - item.BusinessAmount - item.OrderAmount;
                    }


                    item.RemainAmount = item.PlanAmount;
                    // A zero plan leaves Progress at its previous value instead of dividing by
                    // zero.
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }

                }
            }
            else
            {
                //值目标持仓
                foreach (var item in aTPortfolioMonitorItem.TransferringMonitor.SellMonitorItems)
                {
                    item.OrderAmount = 0;
                    var detail = aTPortfolio.Details.Where(a => a.StockCode == item.StockCode).FirstOrDefault();
                    var weight = detail.Weight;
                    // Example: weight 0.2 and targetvalue 1,000,000 give a market value of
                    // 200,000, which Utility.Round turns into a share count using BasePrice, the
                    // item's RoundType and 100.
                    var marketvalue = weight * targetvalue;
                    var price = detail.BasePrice;
                    int planAmout = Utility.Round(marketvalue, price, item.RoundType, 100);
                    var position = aTPortfolioMonitorItem.PortfolioPositions.Where(a => a.StockCode == item.StockCode).First();
                    position.TargetAmount = planAmout;
                    int holdAmount = position.HoldAmount;
                    if (planAmout > holdAmount)
                    {
                        item.PlanAmount = item.BusinessAmount + item.OrderAmount;
                    }
                    else
                    {
                        item.PlanAmount = holdAmount - planAmout - item.BusinessAmount - item.OrderAmount;
                    }
                    item.RemainAmount = item.PlanAmount;
                    if (item.PlanAmount != 0)
                    {
                        item.Progress = (double)item.BusinessAmount / (double)item.PlanAmount;
                    }
                }

            }
        }

        /// <summary>
        /// Books every item's OverlapAmount as a completed transfer: the parent portfolio loses the
        /// shares as a sale and the target portfolio gains them as a purchase, after which all
        /// monitors are refreshed.
        /// </summary>
        private void DoCalculation()
        {
            foreach (var item in SellMonitorItems)
            {
                var ThisAccountItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(a => a.Id == ParentMonitor.Id).FirstOrDefault();
                var positionA = ThisAccountItem.PortfolioPositions.Where(a => a.StockCode == item.StockCode).FirstOrDefault();
                int oldBuyAmount = positionA.SellAmount;
                double oldBusiness = positionA.SellBalance;
                positionA.SellAmount += item.OverlapAmount;
                // The last price is taken only when no sell price exists yet; the added quantity
                // is booked into SellBalance at the sell price either way, so an existing average
                // price stays as it is.
                if (positionA.SellPrice == 0)
                {
                    positionA.SellPrice = QuoteHelper.GetLastPrice(item.StockCode, item.MarketCode);
                }
                // Example: SellAmount 300 grows to 500 with SellPrice 10 and old balance 3000,
                // giving SellBalance 3000 + 200 × 10 = 5000, while HoldAmount falls by 200.
                positionA.SellBalance = (positionA.SellAmount - oldBuyAmount) * positionA.SellPrice + oldBusiness;
                positionA.HoldAmount -= item.OverlapAmount;
            }
            var TargetAccountItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
        .Where(a => a.Id == TargetPortfolio.Id).FirstOrDefault();
            foreach (var item in TargetMonitorItems)
            {
                var positionB = TargetAccountItem.PortfolioPositions.Where(a => a.StockCode == item.StockCode).FirstOrDefault();
                int oldBuyAmount = positionB.BuyAmount;
                double oldBusiness = positionB.BuyBalance;
                positionB.BuyAmount += item.OverlapAmount;
                // Mirrors the sell side: the last price is used only when no buy price exists, and
                // the added quantity is valued at BuyPrice on top of the old balance.
                if (positionB.BuyPrice == 0)
                {
                    positionB.BuyPrice = QuoteHelper.GetLastPrice(item.StockCode, item.MarketCode);
                }
                positionB.BuyBalance = (positionB.BuyAmount - oldBuyAmount) * positionB.BuyPrice + oldBusiness;
                positionB.HoldAmount += item.OverlapAmount;
            }
            UpdateTradeMonitorHoldAmount();
        }



        /// <summary>
        /// Refreshes the buy and sell portfolios the same way, passing each of their positions to
        /// the buying, selling and transferring monitors. First throws if either portfolio has no
        /// monitor item. UpdateBuyHoldAmount takes no position and so runs once per position.
        /// </summary>
        public void UpdateTradeMonitorHoldAmount()
        {
            var buyaTPortfolioMonitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                 .Where(a => a.Id == BuyPortfolio.Id).First();
            foreach (var portfolioposition in buyaTPortfolioMonitorItem.PortfolioPositions)
            {
                buyaTPortfolioMonitorItem.BuyingMonitor.UpdateHoldAmount(portfolioposition);
                buyaTPortfolioMonitorItem.SellingMonitor.UpdateHoldAmount(portfolioposition);
                buyaTPortfolioMonitorItem.TransferringMonitor.UpdateSellHoldAmount(portfolioposition);
                buyaTPortfolioMonitorItem.TransferringMonitor.UpdateBuyHoldAmount();
            }

            var sellaTPortfolioMonitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                    .Where(a => a.Id == SellPortfolio.Id).First();
            foreach (var portfolioposition in sellaTPortfolioMonitorItem.PortfolioPositions)
            {
                sellaTPortfolioMonitorItem.BuyingMonitor.UpdateHoldAmount(portfolioposition);
                sellaTPortfolioMonitorItem.SellingMonitor.UpdateHoldAmount(portfolioposition);
                sellaTPortfolioMonitorItem.TransferringMonitor.UpdateSellHoldAmount(portfolioposition);
                sellaTPortfolioMonitorItem.TransferringMonitor.UpdateBuyHoldAmount();
            }

        }

        /// <summary>
        /// Builds a new collection from each item's own Clone result, so callers can change the
        /// list without touching the source collection.
        /// </summary>
        public ObservableCollection<ATTradeMonitorItem> Clone(ObservableCollection<ATTradeMonitorItem> monitorItems)
        {
            var monitorItem = new ObservableCollection<ATTradeMonitorItem>();
            foreach (var item in monitorItems)
            {
                var atmItem = (ATTradeMonitorItem)item.Clone();
                monitorItem.Add(atmItem);
            }
            return monitorItem;
        }
            
        /// <summary>
        /// The reset is queued on the application dispatcher, so the method returns before the
        /// series are cleared.
        /// </summary>
        public void ClearTransfertChart(ATPortfolio portfolio)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var aTPortfolioMonitorItem = AlphaTrade.PortfolioMonitorRegion.MonitorItems
                    .Where(a => a.Id == portfolio.Id).FirstOrDefault();
                // Both the current and the Last buy and sell series of all three monitors are
                // nulled, so no chart keeps data from an earlier run.
                aTPortfolioMonitorItem.SellingMonitor.BuySeries = null;
                aTPortfolioMonitorItem.SellingMonitor.SellSeries = null;
                aTPortfolioMonitorItem.BuyingMonitor.BuySeries = null;
                aTPortfolioMonitorItem.BuyingMonitor.SellSeries = null;

                aTPortfolioMonitorItem.TransferringMonitor.BuySeries = null;
                aTPortfolioMonitorItem.TransferringMonitor.SellSeries = null;

                aTPortfolioMonitorItem.SellingMonitor.BuySeriesLast = null;
                aTPortfolioMonitorItem.SellingMonitor.SellSeriesLast = null;
                aTPortfolioMonitorItem.BuyingMonitor.BuySeriesLast = null;
                aTPortfolioMonitorItem.BuyingMonitor.SellSeriesLast = null;

                aTPortfolioMonitorItem.TransferringMonitor.BuySeriesLast = null;
                aTPortfolioMonitorItem.TransferringMonitor.SellSeriesLast = null;
            }));
        }

        #region order


        /// <summary>
        /// The trigger window is fixed at 09:30 to 15:00 on the date the monitor is created and is
        /// not moved to later days here.
        /// </summary>
        public ATTransferringMonitor()
        {
            DataSyncBuyPortfolio = new object();
            DataSyncSellPortfolio = new object();
            LockObj = new object();
            this.TriggerBeginTime = DateTime.Now.Date.AddHours(9).AddMinutes(30);
            this.TriggerEndTime = DateTime.Now.Date.AddHours(15);
            this.Ratio = 0.1;

        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }       

        /// <summary>
        /// In Ratchet mode, an order goes ahead only if its stock's monitor item passes
        /// ValidTriggerCondition. Stocks without an item are let through. In every other mode, the
        /// current spread must be strictly below TriggerSpread.
        /// </summary>
        public override bool CanOrder(AlgoTradeMonitor item)
        {
            if (AdjustPosition == AdjustPositionType.Ratchet)
            {
                //检查这个品种是否已经满足下单条件，如果满足，可以直接下单业务
                var keys = item.MonitorItems.FirstOrDefault().Key;
                ATTradeMonitorItem targetItem;
                if (item.TradeSetings.EntrustBS == EntrustBS.Buy)
                {
                    targetItem = this.TargetMonitorItems.FirstOrDefault(a => a.StockCode == keys);
                }
                else
                {
                    targetItem = this.SellMonitorItems.FirstOrDefault(a => a.StockCode == keys);
                }
                if (targetItem == null) return true;
                ValidTriggerCondition(targetItem);
                if (targetItem.IsTriggered != true)
                {
                    return false;
                }
                return true;
            }
            else
            {
                if (TriggerSpread > GetCurrentSpread())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Registers a sent order for withdraw handling and entrust updates, using the price
        /// settings of the matching buy-side or sell-side item.
        /// </summary>
        public override void CreateWithdarwInfo(StockEntrustRequest request, StockEntrustResponse reponse, bool needAuotWithdraw, bool isAuto, int withdrawTime = 5000000)
        {

            ATTradeMonitorItem item = null;
            if (request.EntrustBS == EntrustBS.Buy)
            {
                item = this.TargetMonitorItems.FirstOrDefault(a => a.StockCode == request.StockCode);
            }
            else
            {
                item = this.SellMonitorItems.FirstOrDefault(a => a.StockCode == request.StockCode);
            }
            var withdrawInfo = new WithdrawInfo(request.EntrustAmount);
            withdrawInfo.AutoWithdraw = isAuto;
            withdrawInfo.Code = request.StockCode;
            withdrawInfo.EndTime = DateTime.MaxValue;
            withdrawInfo.EntrustBS = request.EntrustBS;
            // The price setting is chosen by the item's side, while the lookup above used the
            // request's side.
            var PriceSetting = item.EntrustBS == EntrustBS.Buy ? item.PriceSetting.BuyPriceSet : item.PriceSetting.SellPriceSet;
            withdrawInfo.Handicap = ArbitrageHelper.GetHandicpByEntrustBs(PriceSetting.Handicap, withdrawInfo.EntrustBS);
            withdrawInfo.Offset = PriceSetting.PriceOffset;
            withdrawInfo.OffsetType = PriceSetting.PriceOffsetType;
            // The argument is milliseconds, so the default 5,000,000 waits 5000 seconds, about 83
            // minutes.
            withdrawInfo.WithdrawTimespan = new TimeSpan(0, 0, 0, 0, withdrawTime);
            withdrawInfo.MaxWithDrawTimes = 2;
            withdrawInfo.Key = request.BatchNo.ToString(); //指令做为key
            withdrawInfo.LastResponse = ArbitrageHelper.ConvertStockResponse(reponse);
            withdrawInfo.Market = request.ExchangeType;
            withdrawInfo.NeedWithdraw = needAuotWithdraw;
            // This later assignment leaves OffsetType as Percent whatever the price setting held.
            withdrawInfo.OffsetType = OffsetType.Percent;
            withdrawInfo.UnderlyingType = UnderlyingTypeEnum.Price;
            withdrawInfo.ErrorAction = Errordeal;
            withdrawInfo.Response.AddEntrsut(request.EntrustAmount);
            var rsp = ArbitrageHelper.ConvertStockResponse(reponse);

            // The entrust starts out marked false under the response's entrust key.
            withdrawInfo.EntrustNos.TryAdd(rsp.GetEntrustKey(), false);
            withdrawInfo.FinishEvent = FinishedDeal;
            lock (_entrustNosLock) ManualEntrustNos.Add(withdrawInfo); //手动添加委托超时自动清撤并委托
                                                //添加下撤单监控
            SELLAFENContext.WithdrawManager.AddWithdraw(withdrawInfo);
            //添加委托推送订阅
            SELLAFENContext.EntrustData.AddSubscriber(reponse.StockCode + reponse.EntrustNo, this, EntrustKeyType.EntrustNo);
        }
        #endregion

    }
}
