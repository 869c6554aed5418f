/*
 * Runs one arbitrage template: it matches the latest BasisMonitorItem.CalcResult basis and
 * combination against the plans in SolutionsList, sizes a lot count by re-pricing the stock basket
 * against the book, and submits paired futures and stock-basket orders. BuildMultipleOrder and
 * CloseMultipleOrder throttle by SubmitIntervalTime and send through ExecuteOrder. BuildOrder and
 * CloseOrder take a batch number and build both requests, then send the legs on a background task
 * in the configured order, stopping at the first failed leg. Afterwards halted stocks are added to
 * a per-day suspension record. SetTemplateSetting and SetContainer must run before any of this.
 */
using DevExpress.Xpf.Core;
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// Per-template arbitrage unit. It picks a tiered plan from SolutionsList when the basis and
    /// combination thresholds are met, splits the plan into lots and sends the paired futures and
    /// stock-basket orders. It also records halted stocks for the day.
    /// </summary>
    public class TemplateItem : Region,IDisposable
    {
        /// <summary>
        /// Set by SetTemplateSetting and read without a null check by plan selection, cost pricing,
        /// order building and logging (name, thresholds, codes, amounts, submit interval, resubmit
        /// times), so it must be assigned before any of those run.
        /// </summary>
        public DetailTemplateSetting templateSetting;

        public EtfDetailTemplateSetting etfDetailTemplateSetting;

        /// <summary>
        /// Assigned through SetOtherSetting.
        /// </summary>
        public OtherSetting otherSetting;

        public FutureSpotArbitrage FutureSpotArbitrage;
        #region Property
        /// <summary>
        /// 套利项
        /// </summary>
        public FutureSpotArbitrage _container;

        /// <summary>
        ///方案策略已建待平仓位管理
        /// </summary>
        private BuySellSuspension BuySellSuspensionObj;

        //CommonFunc对象
        private CalcCommonFunc CalcCommonFuncObj = new CalcCommonFunc();

        /// <summary>
        /// Creates the objects that later code dereferences without checks: an empty SolutionsList,
        /// a BasisMonitorItem and a PortfolioInfo. SetContainer is still needed before trading,
        /// because it wires _container, the suspension store and the path used to save batch IDs.
        /// </summary>
        public TemplateItem()
        {
            // Both throttle times start a day in the past, so the first BuildMultipleOrder or
            // CloseMultipleOrder call passes the interval check immediately.
            RecordTime = DateTime.Now.AddDays(-1);
            CloseRecordTime = DateTime.Now.AddDays(-1);
            BuildRemainNum = 0;
            CloseRemainNum = 0;
            SolutionsList = new List<SolutionsItem>();
            BasisMonitorItem = new BasisMonitorItem();
            // The monitor item keeps a back-reference, so the calculation output can reach this
            // template.
            BasisMonitorItem.templateItem = this;
            // PortfolioInfo holds the selection flags (Buildedic, Closedic, BuildFuture,
            // ClosedFuture) that the request builders consult, and it receives each OrderAction
            // through SetOrderAction and SetFutureOrderAction.
            PortfolioInfo = new PortfolioInfo();
        }

        #region Property Definition

        /// <summary>
        /// 组合篮子数量
        /// </summary>
        public PortfolioInfo PortfolioInfo { get => GetValue<PortfolioInfo>(()=>PortfolioInfo); set => SetValue(()=>PortfolioInfo, value); }

        #endregion
        /// <summary>
        /// Replaces the settings by reference. Any later plan check, cost calculation or order
        /// build reads the new values, including an order task that has not yet reached its
        /// BuildIsFutureFirst or CloseIsFutureFirst check.
        /// </summary>
        public void SetTemplateSetting(DetailTemplateSetting obj)
        {
            templateSetting = obj;
        }

        /// <summary>
        /// 开仓余量数量
        /// </summary>
        public int BuildRemainNum { get => GetValue(()=>BuildRemainNum); set => SetValue(()=>BuildRemainNum, value); }
        /// <summary>
        /// 平仓余量数量
        /// </summary>
        public int CloseRemainNum { get => GetValue(()=> CloseRemainNum); set => SetValue(()=> CloseRemainNum, value); }

        /// <summary>
        /// 当前报单批次号+1000
        /// </summary>
        public int GSeriesNo { get => GetValue(()=> GSeriesNo); set => SetValue(()=> GSeriesNo, value); }

        /// <summary>
        /// 通用选项卡
        /// </summary>
        /// <param name="obj"></param>
        public void SetOtherSetting(OtherSetting obj)
        {
            otherSetting = obj;
        }


        /// <summary>
        /// 保存委托编号的完整路径
        /// </summary>
        public string SaveTradeAdapterIDPath { get; set; }



        /// <summary>
        /// 计算输出对象
        /// </summary>
        public BasisMonitorItem BasisMonitorItem { get => GetValue(() => BasisMonitorItem); set => SetValue(() => BasisMonitorItem, value); }


        /// <summary>
        /// 套利信息
        /// </summary>
        public ArbitrageInfo ArbitrageInfo { get => GetValue(() => ArbitrageInfo); set => SetValue(() => ArbitrageInfo, value); }



        /// <summary>
        /// 防止重复建仓时间
        /// </summary>
        public DateTime RecordTime { get => GetValue(() => RecordTime); set => SetValue(() => RecordTime, value); }

        /// <summary>
        /// 防止重复建仓时间
        /// </summary>
        public DateTime CloseRecordTime { get => GetValue(() => CloseRecordTime); set => SetValue(() => CloseRecordTime, value); }

        /// <summary>
        /// 方案集合
        /// </summary>
        public List<SolutionsItem> SolutionsList { get => GetValue(() => SolutionsList); set => SetValue(() => SolutionsList, value); }

        /// <summary>
        /// 增加方案List
        /// </summary>
        /// <param name="solutionsItem"></param>
        public void AddSolutionsList(SolutionsItem solutionsItem)
        {
            // List.Add accepts the same plan twice. The sorted copies in BuildSoluItem and
            // CloseSoluItem would then hold it twice, but the first hit is returned either way.
            SolutionsList.Add(solutionsItem);
        }


        /// <summary>
        /// 删除方案List
        /// </summary>
        /// <param name="solutionsItem"></param>
        public void RemoveSolutionsList(SolutionsItem solutionsItem)
        {
            // Removes the first entry that List.Remove finds equal. An absent plan is ignored,
            // since the bool that Remove returns is discarded.
            SolutionsList.Remove(solutionsItem);
        }
        #endregion

        #region 多方案计算

        /// <summary>
        /// 计算开仓综合成本价（包含现货，期货，ETF以T+0方式计算)
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private double CalcBuildCostByPanKou(int num)
        {


            // Average build cost per spot unit for num lots. The cash part is ForecastCash ×
            // Amount, each basket stock adds its value for TempAmount units, and the sum is
            // divided by Amount. Example: ForecastCash 100, BuildSpotAmount 1 and num 2 give
            // Amount 2 and a cash base of 200. Stock values of 3800 and 4200 then give (200 +
            // 8000) / 2 = 4100.
            double Tatal = 0;

            // The result and the settings are fetched once, so every stock in this call is priced
            // from the same CalcResult object. BuildMultipleOrder calls this once per tried lot
            // count, so each count can see newer quotes.
            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;

            BuildCloseSetting BuildCloseObj = templateSetting.BuildCloseSetting;

            // ForecastCash is a per-unit figure. It is scaled by Amount below so that the final
            // division returns it unchanged as the cash share of the average.
            Tatal = BuildCloseObj.BuildSpotCode.ForecastCash;
            
            // Amount is a divisor below. If BuildSpotAmount or num is 0, the double division gives
            // Infinity or NaN instead of throwing.
            int Amount = BuildCloseObj.BuildSpotAmount * num;

            // Running total in money terms. Every later addition is the value of a whole
            // TempAmount, so dividing by Amount at the end gives a per-unit cost.
            double ApproximateExpensesWithMul = (Tatal * Amount);

            // Each entry supplies a per-unit Amount, a BsDirection that picks the book side to
            // walk, and a LastQuote that gives the price levels or the previous close.
            foreach (var item in TempCalcResult.buildStockValue.Keys)
            {

                // The per-unit stock amount is scaled by the total spot amount, so a lot's shares
                // grow linearly with num.
                long TempAmount = TempCalcResult.buildStockValue[item].Amount * Amount;
                //放弃ETF后单只股票的购买数量
                double temp = 0;
                // The build direction of each stock decides which book side GetBalanceByHandicap
                // walks. Halted stocks skip the walk in both branches and are valued at the
                // previous close.
                if (TempCalcResult.buildStockValue[item].BsDirection == SecurityBsDirectionEnum.Buy)//建仓方向为买入
                {
                    // A halted stock has no usable book, so its value falls back to the previous
                    // close, and the book walk is skipped with continue.
                    if(TempCalcResult.buildStockValue[item].LastQuote.TradeStatus == TradeStatus.S)
                    {
                        // Example: TempAmount 500 and PreClose 10.2 give 5100, which is added
                        // straight into the total.
                        temp = TempAmount * (double) TempCalcResult.buildStockValue[item].LastQuote.PreClose;
                        ApproximateExpensesWithMul += temp;
                        continue;
                    }
                    // A buy-direction stock is valued with EntrustBS.Sell against its last quote,
                    // using the configured handicap ratios and offset.
                    temp = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, (Int32)TempAmount, TempCalcResult.buildStockValue[item].LastQuote, TempCalcResult.handicapRatioList, TempCalcResult.otherHandicapOffset, 100);

                    // Adds the walked book value for all TempAmount units. With a thin book, the
                    // value reflects the deeper, worse levels, so larger lot counts cost more per
                    // unit.
                    ApproximateExpensesWithMul += temp;

                }
                else//建仓方向为卖出
                {
                    if (TempCalcResult.buildStockValue[item].LastQuote.TradeStatus == TradeStatus.S)
                    {
                        temp = TempAmount * (double)TempCalcResult.buildStockValue[item].LastQuote.PreClose;
                        ApproximateExpensesWithMul += temp;
                        continue;
                    }
                    // A sell-direction stock is valued with EntrustBS.Buy, which mirrors the buy
                    // branch.
                    temp = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, (Int32)TempAmount, TempCalcResult.buildStockValue[item].LastQuote, TempCalcResult.handicapRatioList, TempCalcResult.otherHandicapOffset, 100);

                    ApproximateExpensesWithMul += temp;
                }
                
            }

            // The per-unit average feeds BuildMultipleOrder, which divides it again by the futures
            // contract multiplier and the configured futures lots and subtracts the futures last
            // price.
            return (ApproximateExpensesWithMul) / Amount;

        }

        /// <summary>
        /// 计算平仓综合成本价（包含现货，期货，ETF以T+0方式计算)
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private double CalcCloseCostByPanKou(int num)
        {
            // Close-side twin of CalcBuildCostByPanKou. It uses CloseSpot.ForecastCash,
            // CloseSpotAmount and closeStockValue and follows the same formula. Example:
            // ForecastCash 50, CloseSpotAmount 2 and num 3 give Amount 6 and a cash base of 300
            // before stock values are added.
            double Tatal = 0;

            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;

            BuildCloseSetting BuildCloseObj = templateSetting.BuildCloseSetting;

            Tatal = BuildCloseObj.CloseSpot.ForecastCash;

            // A CloseSpotAmount or num of 0 makes Amount 0. The final double division then yields
            // Infinity or NaN instead of throwing.
            int Amount = BuildCloseObj.CloseSpotAmount * num;

            double ApproximateExpensesWithMul = (Tatal * Amount);

            // Iterates the close basket keys. Each entry's BsDirection selects the book side and
            // LastQuote gives its levels or previous close.
            foreach (var item in TempCalcResult.closeStockValue.Keys)
            {

                // Per-unit amount × total units. Example: 100 per unit and Amount 6 give 600 units
                // for this stock.
                long TempAmount = TempCalcResult.closeStockValue[item].Amount * Amount;
                //放弃ETF后单只股票的购买数量
                double temp = 0;
                // The close direction of the stock picks the side. The halted case uses the
                // previous close and bypasses the book walk.
                if (TempCalcResult.closeStockValue[item].BsDirection == SecurityBsDirectionEnum.Buy)//平仓方向为买入
                {
                    if (TempCalcResult.closeStockValue[item].LastQuote.TradeStatus == TradeStatus.S)
                    {
                        temp = TempAmount * (double) TempCalcResult.closeStockValue[item].LastQuote.PreClose;
                        // Only the halted buy branch writes MarketValue back into the shared
                        // calculation result.
                        TempCalcResult.closeStockValue[item].MarketValue = temp;
                        ApproximateExpensesWithMul += temp;
                        continue;
                    }
                    // As on the build side, every tradable buy-direction close stock adds its book
                    // value.
                    temp = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, (Int32)TempAmount, TempCalcResult.closeStockValue[item].LastQuote, TempCalcResult.handicapRatioList, TempCalcResult.otherHandicapOffset, 100);

                    ApproximateExpensesWithMul += temp;
                }
                else//平仓方向为卖出
                {
                    if (TempCalcResult.closeStockValue[item].LastQuote.TradeStatus == TradeStatus.S)
                    {
                        temp = TempAmount * (double)TempCalcResult.closeStockValue[item].LastQuote.PreClose;
                        ApproximateExpensesWithMul += temp;
                        continue;
                    }
                    temp = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, (int)TempAmount, TempCalcResult.closeStockValue[item].LastQuote, TempCalcResult.handicapRatioList, TempCalcResult.otherHandicapOffset, 100);

                    ApproximateExpensesWithMul += temp;
                }
            }

            // Total divided by units gives the per-unit figure that CloseMultipleOrder turns into
            // a basis-like value with the close futures multiplier, the lot amount and the last
            // price.
            return (ApproximateExpensesWithMul) / Amount;
        }

        /// <summary>
        /// 检查委托价是否满足成交需求
        /// </summary>
        /// <param name="EntrustDirection"></param>
        /// <param name="EntrustPrice"></param>
        /// <param name="EntrustSpotComparePrice"></param>
        private bool CheckCalcOrderPriceIsSatisfy(FutureDirections EntrustDirection, double EntrustPrice, double EntrustSpotComparePrice)
        {
            // Buy and BuyClose pass when the price is at or above the threshold, and any other
            // direction passes when it is at or below. Equality passes in both cases. Example: Buy
            // with 12 against 10 passes, and Sell with 12 against 10 fails.
            if (EntrustDirection == FutureDirections.Buy || EntrustDirection == FutureDirections.BuyClose)
            {
                if (EntrustPrice >= EntrustSpotComparePrice)
                {
                    return true;
                }
            }
            else
            {
                if (EntrustPrice <= EntrustSpotComparePrice)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 提取方案逻辑函数
        /// </summary>
        public SolutionsItem BuildSoluItem()
        {
            // Picks the open-side plan from grid index 0. The result is an element of
            // SolutionsList itself, so callers that change its deal count change the stored plan.
            // It is null when the list is empty or no plan qualifies.
            SolutionsItem TempSolutionsItem = new SolutionsItem();
            // The basis and buildCombination compared below come from this single CalcResult read.
            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;



            //根据下单方向不同，选择方案
            if (templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.BuyClose || templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.Buy)
            {
                // Sorting works on a copy, so SolutionsList keeps its order. Every plan must have
                // at least one grid, or the index throws.
                var TempSolutionsList = SolutionsList.OrderBy(tmp => tmp.AutoTradeDataGrids[0].SolutionsCombinationBasis).ToList().ToList();
                // For Buy and BuyClose, plans are tried from the lowest combination basis upward.
                // The least demanding plan the market meets is taken first. Example: plans at 5
                // and 10 with buildCombination 12 and a basis above both return the plan at 5.
                foreach (var item in TempSolutionsList)
                {
                    // A plan whose dealt lots have reached its target is passed over, which lets
                    // the next tier in the sorted order be chosen.
                    if (item.AutoTradeDataGrids[0].SolutionsDealNumber >= item.AutoTradeDataGrids[0].SolutionsTargetNumber)
                    {
                        continue;
                    }
                    // Both conditions must hold: the basis and the build combination each at or
                    // above the plan's figures.
                    if (TempCalcResult.basis >= item.AutoTradeDataGrids[0].SolutionsBasis && TempCalcResult.buildCombination >= item.AutoTradeDataGrids[0].SolutionsCombinationBasis)
                    {
                        return item;
                    }
                }
            }
            else
            {
                // For sell directions the order is reversed: the highest combination basis is
                // tried first, and both current values must be at or below the plan's. Example:
                // plans at 10 and 5 with buildCombination 4 and a low enough basis return the plan
                // at 10.
                var TempSolutionsList = SolutionsList.OrderByDescending(tmp => tmp.AutoTradeDataGrids[0].SolutionsCombinationBasis).ToList().ToList();

                foreach (var item in TempSolutionsList)
                {
                    if (item.AutoTradeDataGrids[0].SolutionsDealNumber >= item.AutoTradeDataGrids[0].SolutionsTargetNumber)
                    {
                        continue;
                    }
                    if (TempCalcResult.basis <= item.AutoTradeDataGrids[0].SolutionsBasis && TempCalcResult.buildCombination <= item.AutoTradeDataGrids[0].SolutionsCombinationBasis)
                    {
                        return item;
                    }
                }
            }
            // Null means nothing qualifies at this moment. BuildMultipleOrder dereferences its
            // argument without a check, so a null result must not be passed on.
            return null ;
        }
        /// <summary>
        /// 提取方案逻辑函数
        /// </summary>
        public SolutionsItem CloseSoluItem()
        {
            // Close-side selection on grid index 1, compared against closeCombination and the
            // close futures direction. The copy is sorted ascending by combination basis for both
            // directions, so the sell branch tries the lowest combination basis first.
            SolutionsItem TempSolutionsItem = new SolutionsItem();
            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;


            // Every plan needs a second grid here, or indexing at 1 throws before any plan is
            // examined.
            var TempSolutionsList = SolutionsList.OrderBy(tmp => tmp.AutoTradeDataGrids[1].SolutionsCombinationBasis).ToList().ToList();
            //根据下单方向不同，选择方案
            if (templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.BuyClose || templateSetting.BuildCloseSetting.CloseFutureEntrustDirection == FutureDirections.Buy)
            {
                foreach (var item in TempSolutionsList)
                {
                    if (item.AutoTradeDataGrids[1].SolutionsDealNumber >= item.AutoTradeDataGrids[1].SolutionsTargetNumber)
                    {
                        continue;
                    }

                    // Example: a grid 1 basis of 3 and combination basis of 8. A current basis of
                    // 4 with closeCombination 9 qualifies, and closeCombination 7 does not.
                    if (TempCalcResult.basis >= item.AutoTradeDataGrids[1].SolutionsBasis && TempCalcResult.closeCombination >= item.AutoTradeDataGrids[1].SolutionsCombinationBasis)
                    {
                        return item;
                    }
  

                }
            }
            else
            {
                foreach (var item in TempSolutionsList)
                {
                    // In the sell branch, a plan is skipped only when its deal count equals the
                    // target exactly, whereas the buy branch uses >=.
                    if (item.AutoTradeDataGrids[1].SolutionsDealNumber == item.AutoTradeDataGrids[1].SolutionsTargetNumber)
                    {
                        continue;
                    }

                    // Sell-side test: the basis and the close combination must both be at or below
                    // the plan's values.
                    if ( TempCalcResult.basis <= item.AutoTradeDataGrids[1].SolutionsBasis && TempCalcResult.closeCombination <= item.AutoTradeDataGrids[1].SolutionsCombinationBasis)
                    {
                        return item;
                    }

                }
            }
            // Null when no plan on the close grid qualifies, and also when SolutionsList is empty.
            return null;
        }
        #endregion


        #region 生成方案委托对象
        /// <summary>
        /// Opens up to SolutionsMultiple lots of the given plan in one submission. Lots are added
        /// one at a time while the projected average cost still meets the plan's combination basis.
        /// The first failing lot count i sends i-1 lots.
        /// </summary>
        public void BuildMultipleOrder(SolutionsItem solutionsItem)
        {
            // A non-positive submit interval disables automatic opening for this template.
            if (templateSetting.SubmitIntervalTime <= 0)
            {
                return;
            }

            // The entry check below uses this snapshot's buildCombination. CalcBuildCostByPanKou
            // re-reads BasisMonitorItem.CalcResult on each call inside the loop.
            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;
            // SolutionsMultiple caps how many lots one submission may send, whatever the remaining
            // count.
            int multiple = solutionsItem.AutoTradeDataGrids[0].SolutionsMultiple;
            double entrust = TempCalcResult.buildCombination;
            // Counting starts at 2 because the entry check alone decides the one-lot case. The
            // loop only prices larger lot counts.
            int i = 2;
            // The plan's combination basis is the single threshold for both the entry check and
            // every re-priced lot count.
            double SolutionCompareBasis = solutionsItem.AutoTradeDataGrids[0].SolutionsCombinationBasis;
            // The open futures direction tells CheckCalcOrderPriceIsSatisfy whether the compared
            // value must be at or above the threshold, or at or below it.
            FutureDirections flag = templateSetting.BuildCloseSetting.BuildFutureDirection;

            // Each branch that sends from inside the loop clears this flag, so the send after the
            // loop cannot run a second time.
            bool isOK = true;
            double CalcOrginBuildCost = 0.00;
            // One DateTime.Now value is used for both the check and the next allowed time, so the
            // interval is measured from this call.
            DateTime nowTime = DateTime.Now;

            // Throttle: the next allowed time is set before the remaining-lot check. An attempt
            // that sends nothing therefore still uses up one interval.
            if (nowTime < RecordTime )
            {
                return;
            }
            else
            {
                // Example: a SubmitIntervalTime of 500 at 10:00:00.000 blocks further opens for
                // this template until 10:00:00.500.
                RecordTime = nowTime.AddMilliseconds(templateSetting.SubmitIntervalTime);
            }
            // Remaining lots = target - already dealt. Example: target 10, dealt 7 gives 3.
            BuildRemainNum = solutionsItem.AutoTradeDataGrids[0].SolutionsTargetNumber - solutionsItem.AutoTradeDataGrids[0].SolutionsDealNumber;

            // Zero or less means the plan's open target is already reached, so nothing is sent for
            // it.
            if (BuildRemainNum <= 0)
            {
                return;
            }

            // The current combination must satisfy the plan on its own before any lot is sent. A
            // single lot is never re-priced.
            if (CheckCalcOrderPriceIsSatisfy(flag, entrust, SolutionCompareBasis))
            {
                // A fresh ArbitrageData per submission records the basis and combination seen
                // before sending. BuildOrder fills the batch number, IDs and timestamps into the
                // same object through BeforeFuzhiMethod.
                ArbitrageData arbitrageData = new ArbitrageData();
                arbitrageData.SetContainer(_container);
                arbitrageData.ArbitrageBeforeEntrustBasis = TempCalcResult.basis;
                arbitrageData.ArbitrageBeforeEntrustHandicap = TempCalcResult.buildCombination;

                // Either condition caps this submission at one lot, which goes straight to
                // ExecuteOrder. Example: multiple 5, target 10 and dealt 9 send one lot.
                if (multiple == 1 || BuildRemainNum == 1)
                {
                    ExecuteOrder(1, arbitrageData, ArbitrageDirectionEnum.BuildPosition);
                    // ExecuteOrder only starts the legs on a background task, so the deal count
                    // counts a submission and not a confirmed fill.
                    solutionsItem.AutoTradeDataGrids[0].SolutionsDealNumber+=1;

                    // The UI log line reports the lot count, and the debug log records the
                    // combination compared with the plan's figure.
                    LogShow(templateSetting.Name,1,"开仓",HSLogLevel.Notify);
                    SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第一笔绝对基差" + entrust.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());

                }
                else
                {

                    // Example: multiple 5 and remain 10. Lots 2 and 3 satisfy and lot 4 fails, so
                    // 3 lots are sent. If lots 2 through 5 all satisfy, the loop ends and isOK
                    // sends all 5.
                    while (i <= multiple)
                    {
                        // Converts the average spot cost for i lots into a basis-like figure: cost
                        // / contract multiplier / futures lots per unit - futures last price.
                        // Example: 4000 / 1 / 1 - 3990 = 10.
                        CalcOrginBuildCost = CalcBuildCostByPanKou(i) / TempCalcResult.buildFutureValue[TempCalcResult.buildFutureCode].ContactMultiplier / templateSetting.BuildCloseSetting.BuildFutureAmount - (double)TempCalcResult.buildFutureValue[TempCalcResult.buildFutureCode].LastQuote.LastPrice;

                        // Lot count i still meets the plan. The code either sends now, if i
                        // reaches the remainder, or goes on to price i + 1.
                        if (CheckCalcOrderPriceIsSatisfy(flag, CalcOrginBuildCost, SolutionCompareBasis))
                        {
                            //方案剩余笔数不大于i时，按剩余笔数下单
                            if (BuildRemainNum <= i)
                            {
                                // Every smaller count was already checked against a larger
                                // remainder, so getting here means the remainder equals i, and the
                                // sent lots match the amount added to the deal count. Example:
                                // remainder 3 and multiple 5: i = 2 continues and i = 3 sends 3.
                                ExecuteOrder(BuildRemainNum, arbitrageData, ArbitrageDirectionEnum.BuildPosition);
                                solutionsItem.AutoTradeDataGrids[0].SolutionsDealNumber += i;
                                LogShow(templateSetting.Name, i, "开仓", HSLogLevel.Notify);

                                SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第" + i.ToString()+"笔绝对基差" + CalcOrginBuildCost.ToString() +"比配方案:绝对基差" + SolutionCompareBasis.ToString());
                                isOK = false;
                                break;
                            }
                            else
                            {
                                // Lot count i passed but more than i lots remain, so the next
                                // larger count is priced.
                                i++;
                            }
                        }
                        else
                        {
                            // k is the largest count that met the plan. i is at least 2 here, so k
                            // is at least 1. Example: if i = 2 fails, one lot is sent, and the
                            // entry check has already approved that lot.
                            int k = i - 1;
                            ExecuteOrder(k, arbitrageData, ArbitrageDirectionEnum.BuildPosition);
                            solutionsItem.AutoTradeDataGrids[0].SolutionsDealNumber += k;
                            LogShow(templateSetting.Name, k, "开仓", HSLogLevel.Notify);
                            SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第" + i.ToString() + "笔绝对基差" + CalcOrginBuildCost.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());
                            isOK = false;
                            break;
                        }
                    }

                    // isOK stays true only when every lot count from 2 to multiple satisfied the
                    // threshold.
                    if (isOK)
                    {
                        SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第" + multiple.ToString() + "笔绝对基差" + CalcOrginBuildCost.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());

                        ExecuteOrder(multiple, arbitrageData, ArbitrageDirectionEnum.BuildPosition);
                        solutionsItem.AutoTradeDataGrids[0].SolutionsDealNumber += multiple;
                        LogShow(templateSetting.Name, multiple, "开仓", HSLogLevel.Notify);
                       
                    }



                }
            }
        }

        /// <summary>
        /// Close-side counterpart of BuildMultipleOrder, working on grid 1, CloseRecordTime and
        /// CloseRemainNum.
        /// </summary>
        public void CloseMultipleOrder(SolutionsItem solutionsItem)
        {

            // A non-positive submit interval also disables automatic closing. Opening and closing
            // share the same SubmitIntervalTime setting.
            if (templateSetting.SubmitIntervalTime <= 0)
            {
                return;
            }

            // The snapshot's closeCombination drives the entry check, while CalcCloseCostByPanKou
            // re-reads CalcResult for every lot count it prices.
            BasisMonitorCalc TempCalcResult = BasisMonitorItem.CalcResult;
            // Grid index 1 holds the close figures: multiple, target, dealt count and combination
            // basis.
            int multiple = solutionsItem.AutoTradeDataGrids[1].SolutionsMultiple;
            double entrust = TempCalcResult.closeCombination;
            int i = 2;
            double SolutionCompareBasis = solutionsItem.AutoTradeDataGrids[1].SolutionsCombinationBasis;
            // The close futures direction, not the build one, decides which way the close
            // threshold is compared.
            FutureDirections flag = templateSetting.BuildCloseSetting.CloseFutureEntrustDirection;

            bool isOK = true;
            double CalcOrginCloseCost = 0.00;
            DateTime nowTime = DateTime.Now;

            // Closing has its own throttle time, separate from RecordTime, so an open does not
            // delay a close for the same template.
            if (nowTime < CloseRecordTime)
            {
                return;
            }
            else
            {
                // The throttle time is set before the remaining check, the same as on the open
                // side.
                CloseRecordTime = nowTime.AddMilliseconds(templateSetting.SubmitIntervalTime);
            }
            // Example: close target 6 and dealt 4 give CloseRemainNum 2.
            CloseRemainNum = solutionsItem.AutoTradeDataGrids[1].SolutionsTargetNumber - solutionsItem.AutoTradeDataGrids[1].SolutionsDealNumber;

            // A target already reached sends nothing. CloseRecordTime has already moved forward by
            // then.
            if (CloseRemainNum <= 0)
            {
                return;
            }

            // The entry check compares the snapshot's closeCombination with grid 1's combination
            // basis.
            if (CheckCalcOrderPriceIsSatisfy(flag, entrust, SolutionCompareBasis))
            {
                ArbitrageData arbitrageData = new ArbitrageData();
                arbitrageData.SetContainer(_container);
                arbitrageData.ArbitrageBeforeEntrustBasis = TempCalcResult.basis;
                arbitrageData.ArbitrageBeforeEntrustHandicap = TempCalcResult.closeCombination;

                // Either condition limits this submission to one lot, with no book re-pricing.
                // Example: multiple 4 with one lot left sends 1.
                if (multiple == 1 || CloseRemainNum == 1)
                {
                    ExecuteOrder(1, arbitrageData, ArbitrageDirectionEnum.LiquidationPosition);
                    solutionsItem.AutoTradeDataGrids[1].SolutionsDealNumber+=1;

                    LogShow(templateSetting.Name, 1, "平仓", HSLogLevel.Notify);
                    SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第一笔绝对基差" + entrust.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());
                }
                else
                {
                    while (i <= multiple)
                    {
                        // Same conversion as the open side, using the close futures multiplier,
                        // CloseFutureAmount and the last price. Example: a close cost of 3000 with
                        // multiplier 1, amount 1 and last price 2995 gives 5.
                        CalcOrginCloseCost = CalcCloseCostByPanKou(i) / TempCalcResult.closeFutureValue[TempCalcResult.closeFutureCode].ContactMultiplier / templateSetting.BuildCloseSetting.CloseFutureAmount - (double)TempCalcResult.closeFutureValue[TempCalcResult.closeFutureCode].LastQuote.LastPrice;

                        // The same direction-aware comparison as the entry check, now applied to
                        // the re-priced value for i lots.
                        if (CheckCalcOrderPriceIsSatisfy(flag, CalcOrginCloseCost, SolutionCompareBasis))
                        {
                            // On the close side, the remainder is sent only when it equals i
                            // exactly. If it is smaller, the loop continues up to multiple.
                            if (CloseRemainNum == i)
                            {
                                ExecuteOrder(CloseRemainNum, arbitrageData, ArbitrageDirectionEnum.LiquidationPosition);
                                solutionsItem.AutoTradeDataGrids[1].SolutionsDealNumber += i;

                                LogShow(templateSetting.Name, i, "平仓", HSLogLevel.Notify);
                                SELLAFENUserContext.Logger.LogDebug(templateSetting.Name +"区间套方案第" + i.ToString() + "笔绝对基差" + CalcOrginCloseCost.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());
                                isOK = false;
                                break;
                                
                                
                            }

                            else
                            {

                                // Lot count i passed and is not yet the remainder, so the next
                                // count is priced.
                                i++;
                            }




                        }
                        else
                        {
                            // k is one less than the first failing count. At i = 2 that is the
                            // single lot the entry check approved.
                            int k = i - 1;

                            ExecuteOrder(k, arbitrageData, ArbitrageDirectionEnum.LiquidationPosition);
                            solutionsItem.AutoTradeDataGrids[1].SolutionsDealNumber += k;
                            LogShow(templateSetting.Name, k, "平仓", HSLogLevel.Notify);
                            SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第" + k.ToString() + "笔绝对基差" + CalcOrginCloseCost.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());
                            isOK = false;
                            break;
                        }

                    }
                    if (isOK)
                    {
                        SELLAFENUserContext.Logger.LogDebug(templateSetting.Name + "区间套方案第" + multiple.ToString() + "笔绝对基差" + entrust.ToString() + "比配方案:绝对基差" + SolutionCompareBasis.ToString());
                        ExecuteOrder(multiple, arbitrageData, ArbitrageDirectionEnum.LiquidationPosition);
                        solutionsItem.AutoTradeDataGrids[1].SolutionsDealNumber += multiple;
                        LogShow(templateSetting.Name, multiple, "平仓", HSLogLevel.Notify);
                    }

                }
            }
        }

        #endregion

        #region OrderOperation

        /// <summary>
        /// 生成方案编号并按方向下单
        /// </summary>
        /// <param name="multiple"></param>
        /// <param name="arbitrageData"></param>
        /// <param name="arbitrageDirection"></param>
        private void ExecuteOrder(int multiple, ArbitrageData arbitrageData, ArbitrageDirectionEnum arbitrageDirection)
        {
            // A new 32-hex-digit GUID, "N" format without hyphens, labels this submission. It is
            // handed to BuildOrder or CloseOrder as solutionsID.
            string UUIDID = Guid.NewGuid().ToString("N");
            // Any direction other than BuildPosition goes to CloseOrder.
            if (arbitrageDirection == ArbitrageDirectionEnum.BuildPosition)
            {
                BuildOrder(UUIDID, multiple, arbitrageData);
            }
            else
            {
                CloseOrder(UUIDID, multiple, arbitrageData);
            }
        }

        #endregion

        #region 平仓操作实现
        /// <summary>
        /// 下单前统计赋值
        /// </summary>
        public void BeforeFuzhiMethod(ArbitrageData arbitrageData, int SeiesNo, ArbitrageDirectionEnum arbitrageDirection, string solutionsID, ArbitrageTradeCategoriesEnum arbitrageTrade = ArbitrageTradeCategoriesEnum.PortfolioTrading)
        {
            #region 统计
            // Fills the record's identity and timing. BuildOrder and CloseOrder call it right
            // after taking a batch number and before either leg is built.
            arbitrageData.TemplateID = templateSetting.TemplateID;
            arbitrageData.ArbitrageDirection = arbitrageDirection;
            arbitrageData.ArbitrageTradeCategories = arbitrageTrade;
            arbitrageData.ArbitrageTriggerTime = DateTime.Now;
            arbitrageData.ArbitrageTriggerTimeFormat = System.DateTime.Now.ToLongTimeString();
            arbitrageData.ArbitrageTriggerDateFormat = System.DateTime.Now.ToLongDateString();
            // The same batch number is used as the basket's batch and trigger ID and as the key
            // for futures and entrust lookups in OrderActionRegion.
            arbitrageData.StockBatchNo = SeiesNo;
            // The 20-digit timestamp contains no '-', so the Replace is a no-op for this format.
            string FormatID = System.DateTime.Now.ToString("yyyyMMddHHmmssffffff").Replace("-", "");
            // SeiesNo needs at least 4 digits, or Substring throws ArgumentOutOfRangeException.
            // Example: 10000123 gives "0123". LoadOrderId keeps batch numbers at 10000001 or
            // above.
            arbitrageData.ArbitrageTransactionID = FormatID + "-" + SeiesNo.ToString().Substring(4);
            // The template name lets the monitor list show which template produced this record.
            arbitrageData.ArbitrageTemplateName = templateSetting.Name;

            // Forward or Reverse follows the build futures direction even for a close, so both
            // halves of one position carry the same label.
            if (templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.BuyClose || templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.Buy)
            {
                arbitrageData.Direction = ArbitrageDirections.Forward;
            }
            else
            {
                arbitrageData.Direction = ArbitrageDirections.Reverse;
            }
            #endregion
        }

        /// <summary>
        /// 设置统计需要的参数
        /// </summary>
        public void SetOrderAction(BasisMonitorCalc TempCalcResult, ArbitrageMethod arbitrageMethod, ArbitrageData arbitrageData, OrderAction orderAction, ArbitrageDirectionEnum arbitrageDirection, List<StockEntrustRequest> OrderNormalStocks, FutureEntrustRequest futureEntrust, int SeiesNo, int multiple, OrderTypeEnum BuildCloseFlag = OrderTypeEnum.NormalTrade)
        {
            // Either leg may be null, and its details are then skipped. The record is still added
            // to the container's order list and to PortfolioInfo.
            if (OrderNormalStocks != null)
            {
                OrderActionObject(TempCalcResult, OrderNormalStocks, arbitrageMethod, orderAction, SeiesNo, multiple, arbitrageDirection, BuildCloseFlag);
            }
            if (futureEntrust != null)
            {
                FutureOrderActionObject(TempCalcResult, futureEntrust, arbitrageMethod, orderAction, SeiesNo, multiple, arbitrageDirection, BuildCloseFlag);
            }
            // Registration happens after both legs have filled orderAction, so the container and
            // PortfolioInfo receive a complete record.
            _container.OrderActionRegion.AddData(orderAction, BuildCloseFlag);
            PortfolioInfo.AddData(orderAction, BuildCloseFlag);
        }

        /// <summary>
        /// 设置期货撤单具体信息
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="response"></param>
        public void SetFutuWithdrawInfo(int batchNo, FutureEntrustResponse response, bool isAuto, bool Redeem, FutureEntrustRequest request)
        {
            // Only accepted futures orders are tracked for withdrawal, keyed by
            // ArbitrageHelper.GetFutureKey.
            if (response.HasError == false)
            {
                _container.OrderActionRegion.AddWithdrawInfo(batchNo, ArbitrageHelper.GetFutureKey(response), isAuto, Redeem, response, request);
            }
        }

        /// <summary>
        /// 设置现货撤单具体信息
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="response"></param>
        /// 
        public void SetStockWithdrawInfo(int batchNo, ComStockEntrustResponse response, bool isAuto, bool Redeem, List<StockEntrustRequest> request)
        {
            // i advances for every response, including failed ones, so response i stays paired
            // with request i by position. The two lists must share the same order and length.
            Int32 i = 0;
            // When the basket as a whole reports an error, no withdraw info is registered for any
            // stock.
            if (response.HasError == false)
            {
                foreach (var item in response.stockEntrustResponses)
                {
                    if (item.HasError == false)
                    {
                        // The key is EntrustNo plus the current 12-hour clock time as "hhmmss".
                        // The same entrust number seen at different times makes different keys.
                        _container.OrderActionRegion.AddWithdrawInfo(batchNo, item.EntrustNo + DateTime.Now.ToString("hhmmss"), isAuto, Redeem, item, request[i]);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// 将下单的现货投资组合句柄加入本地字典中
        /// </summary>
        /// <param name="com"></param>
        public void AddSpotResponseToDic(ComStockEntrustResponse com, int BatchNo)
        {
            // Registers each accepted entrust number under the batch number in OrderActionRegion.
            // A basket that errored as a whole registers nothing.
            if (com.HasError == false)
            {
                foreach (var item in com.stockEntrustResponses)
                {
                    // Only stocks whose own response has no error are registered. The rest are
                    // left to the failure logging in CheckSpotFuturInfoIsSuccess.
                    if (item.HasError == false )
                    {
                        // A null EntrustNo is stored under an empty string.
                        _container.OrderActionRegion.AddEntrustKey(item.EntrustNo == null ? "" : item.EntrustNo, BatchNo);
                    }
                }
            }
        }

        /// <summary>
        /// 设置统计需要的参数
        /// </summary>
        public void SetFutureOrderAction(BasisMonitorCalc TempCalcResult, ArbitrageMethod arbitrageMethod, ArbitrageData arbitrageData, OrderAction orderAction, ArbitrageDirectionEnum arbitrageDirection, FutureEntrustRequest futureEntrust, int SeiesNo, int multiple, OrderTypeEnum BuildCloseFlag = OrderTypeEnum.NormalTrade)
        {
            // Futures-only variant of SetOrderAction. Unlike SetOrderAction, futureEntrust is
            // passed on without a null check.
            FutureOrderActionObject(TempCalcResult, futureEntrust, arbitrageMethod, orderAction, SeiesNo, multiple, arbitrageDirection, BuildCloseFlag);
            _container.OrderActionRegion.AddData(orderAction, BuildCloseFlag);
            PortfolioInfo.AddData(orderAction, BuildCloseFlag);
        }

        /// <summary>
        ///  成交后统计
        /// </summary>
        public void AfterFuZhiMethod(BasisMonitorCalc TempCalcResult, ArbitrageMethod arbitrageMethod, ArbitrageData arbitrageData, OrderAction orderAction, int SeiesNo, int multiple, OrderTypeEnum BuildCloseFlag = OrderTypeEnum.NormalTrade)
        {
            // Blocks the calling order task for 3 seconds. The after-entrust values below are then
            // read from the passed CalcResult object once the wait ends.
            System.Threading.Thread.Sleep(3000);

            // The recorded after-values depend on the side: the build combination for opens and
            // the close combination for closes.
            if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.BuildPosition)
            {
                arbitrageData.ArbitrageAfterEntrustBasis = TempCalcResult.basis;
                arbitrageData.ArbitrageAfterEntrustHandicap = TempCalcResult.buildCombination;
                // Dispatcher.Invoke runs the suspension update on the UI thread and waits for it
                // to finish before the task ends.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // multiple scales each halted stock's recorded amount, so a 3-lot submission
                    // records three times the per-lot quantity.
                    BuildSuspensionMessage(multiple);
                });
            }
            else
            {
                arbitrageData.ArbitrageAfterEntrustBasis = TempCalcResult.basis;
                arbitrageData.ArbitrageAfterEntrustHandicap = TempCalcResult.closeCombination;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    CloseSuspensionMessage(multiple);
                });
            }
        }

        /// <summary>
        /// 计算开仓下单任务数,平仓方案和差额
        /// </summary>
        public void BuildOrder(string solutionsID, int multiple, ArbitrageData arbitrageData)
        {
            // The batch ID is saved right after it is issued, so a restart does not reuse it.
            int SeiesNo = _container.TradeAdapter.GetBatchNo(templateSetting.TemplateID);
            ((FutureSpotArbitrage)Container).TradeAdapter.SaveID(SaveTradeAdapterIDPath);
            // This must come after GetBatchNo. The batch number goes into the transaction ID,
            // which takes its digits after the fourth.
            BeforeFuzhiMethod(arbitrageData, SeiesNo, ArbitrageDirectionEnum.BuildPosition, solutionsID);
            FutureEntrustRequest futureEntrust;
            BasisMonitorCalc CalcResult;
            // A new ArbitrageMethod per submission computes the leg values and builds the
            // OrderAction for this batch only.
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(_container);
            // Invoke blocks until the UI thread has logged and added the record.
            Application.Current.Dispatcher.Invoke(delegate
            {
                // Invoke waits for the UI thread, so the batch log line and the monitor row exist
                // before any request is built.
                _container.LogRegion.AddLog("套利器 : " + templateSetting.Name + " - 建仓 - 批次号 = " + SeiesNo.ToString(), HSLogLevel.Notify);
                _container.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            });

            // Set before BuildCombinationOrder and BuildFutureOrder are called, so both size by
            // the portfolio rules: OrderStockTotalAmount and configured lots × multiple.
            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.PortfolioTrading;

            arbitrageData.ArbitrageManualUnilateralState = "自动交易";
            // The requests are built from the calculation result at this moment. The task uses the
            // same CalcResult reference for later statistics.
            CalcResult = BasisMonitorItem.CalcResult;

            // The futures request is built here but sent only inside the task. When the futures
            // leg is deselected, BuildFutureOrder returns a request with no fields set.
            futureEntrust = BuildFutureOrder(CalcResult, multiple, ArbitrageTradeCategoriesEnum.PortfolioTrading);
            

            // Deselected stocks are already left out of this list, and amounts of 1,000,000 or
            // more are split across several requests.
            List<StockEntrustRequest> OrderNormalStocks = BuildCombinationOrder(CalcResult, multiple, orderAction.ArbitrageTradeCategories);
            // CalcEntureNumber counts the basket requests into arbitrageData, and the next line
            // adds one more to the same counter.
            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, arbitrageData);
            arbitrageData.ArbitrageEntrustNumber++;

            arbitrageData.IsApplyOrRedeem = true;

            // BuildIsFutureFirst picks the leg order. If a leg fails, the portfolio panel is
            // re-enabled and the task returns, so the other leg is not sent and AfterFuZhiMethod
            // does not run.
            Task.Factory.StartNew(() =>
            {
                // Everything in this task runs on a thread-pool thread, so BuildOrder returns to
                // BuildMultipleOrder before any leg is sent.
                if (templateSetting.BuildCloseSetting.BuildIsFutureFirst)
                {
                    // WriteLog blocks this task until the UI thread has appended the line.
                    WriteLog(templateSetting.Name, "开始:期货下单 = " + futureEntrust.ContractCode, HSLogLevel.Notify);
                    // Both legs are registered with OrderActionRegion and PortfolioInfo before
                    // either is sent.
                    SetOrderAction(CalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.BuildPosition, OrderNormalStocks, futureEntrust, SeiesNo, multiple);
                    FutureEntrustResponse TempResponse = new FutureEntrustResponse();
                    // A futures amount of 0, as when the futures leg is deselected, counts as
                    // failure, and the stock basket is then not sent.
                    if (!ExFutureOrderActionIsSecceed(futureEntrust,out TempResponse))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    
                    // FrontId, SessionId and OrderRef identify the accepted futures order in the
                    // info log.
                    SELLAFENUserContext.Logger.LogInfo("结束:期货下单 = " + TempResponse.FrontId + "," + TempResponse.SessionId + "," + TempResponse.OrderRef, null);
                    // Withdraw info and the futures key are stored only after the futures send
                    // succeeded, both keyed by this batch number.
                    SetFutuWithdrawInfo(SeiesNo, TempResponse, true, true, futureEntrust);
                    string FutuKey = ArbitrageHelper.GetFutureKey(TempResponse);
                    _container.OrderActionRegion.AddFutureKey(FutuKey, SeiesNo);
                    arbitrageMethod.TwoSideFutureGetValue(CalcResult, futureEntrust, arbitrageData, multiple);
                    WriteLog(templateSetting.Name, "开始:批量组合下单 = " + CalcResult.BuildNormalStocks.Count.ToString(), HSLogLevel.Notify);
                    // The basket goes out only after the futures leg succeeded. A failed basket
                    // ends the task before SpotGetValue and the statistics.
                    if (!ExSpotStautsOrderActionIsSecceed(OrderNormalStocks,SeiesNo))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    arbitrageMethod.SpotGetValue(CalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                }
                else
                {
                    // Stock-first order: the basket is logged and sent before the futures leg.
                    WriteLog(templateSetting.Name, "开始:批量组合下单 = " + CalcResult.BuildNormalStocks.Count.ToString(), HSLogLevel.Notify);


                    SetOrderAction(CalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.BuildPosition, OrderNormalStocks, futureEntrust, SeiesNo, multiple);
                    // If the basket fails, the futures leg is not sent at all.
                    if (!ExSpotStautsOrderActionIsSecceed(OrderNormalStocks, SeiesNo))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    arbitrageMethod.SpotGetValue(CalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                    WriteLog(templateSetting.Name, "开始:期货下单 = " + futureEntrust.ContractCode, HSLogLevel.Notify);
                    FutureEntrustResponse TempResponse = new FutureEntrustResponse();
                    if (!ExFutureOrderActionIsSecceed(futureEntrust,out TempResponse))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    string FutuKey = ArbitrageHelper.GetFutureKey(TempResponse);
                    SetFutuWithdrawInfo(SeiesNo, TempResponse, true, true, futureEntrust);
                    _container.OrderActionRegion.AddFutureKey(FutuKey, SeiesNo);
                    SELLAFENUserContext.Logger.LogInfo("结束:期货下单 = " + TempResponse.FrontId + "," + TempResponse.SessionId + "," + TempResponse.OrderRef, null);
                    arbitrageMethod.TwoSideFutureGetValue(CalcResult, futureEntrust, arbitrageData, multiple);
                }
                // Runs only when both legs were sent. Its 3-second wait keeps this background task
                // busy, not the caller.
                AfterFuZhiMethod(CalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, multiple);
            });
        }

        /// <summary>
        /// 计算平仓下单任务数,平仓方案和差额
        /// </summary>
        public void CloseOrder(string solutionsID, int multiple, ArbitrageData arbitrageData)
        {
            // Mirror of BuildOrder for liquidation: the same batch numbering, record setup and
            // task layout, with the close builders and CloseIsFutureFirst deciding the leg order.
            int SeiesNo = _container.TradeAdapter.GetBatchNo(templateSetting.TemplateID);
            ((FutureSpotArbitrage)Container).TradeAdapter.SaveID(SaveTradeAdapterIDPath);
            BeforeFuzhiMethod(arbitrageData, SeiesNo, ArbitrageDirectionEnum.LiquidationPosition, solutionsID);
            FutureEntrustRequest futureEntrust;
            BasisMonitorCalc CalcResult;
            ArbitrageMethod arbitrageMethod = new ArbitrageMethod();
            OrderAction orderAction = new OrderAction();
            arbitrageMethod.SetContainer(_container);
            Application.Current.Dispatcher.Invoke(delegate
            {
                _container.LogRegion.AddLog("套利器 : " + templateSetting.Name + " - 平仓 - 批次号 = " + SeiesNo.ToString(), HSLogLevel.Notify);
                _container.ArbitrageMonitorRegion.ArbitrageInfoRegion.AddData(arbitrageData);
            });

            orderAction.ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.PortfolioTrading;


            arbitrageData.ArbitrageManualUnilateralState = "自动交易";



            // Set here before the requests are built, whereas BuildOrder sets it after building
            // them.
            arbitrageData.IsApplyOrRedeem = true;

            // Both close requests are built from this one CalcResult reference, which the task
            // later passes to AfterFuZhiMethod.
            CalcResult = BasisMonitorItem.CalcResult;

            // A deselected close futures leg comes back as a request with no fields set.
            futureEntrust = CloseFutureOrder(CalcResult, multiple, ArbitrageTradeCategoriesEnum.PortfolioTrading);
            
            
            List<StockEntrustRequest> OrderNormalStocks = CloseCombinationOrder(CalcResult, multiple, orderAction.ArbitrageTradeCategories);
            // Counts the close basket requests into arbitrageData before the extra increment for
            // this submission.
            arbitrageMethod.CalcEntureNumber(OrderNormalStocks, arbitrageData);
            arbitrageData.ArbitrageEntrustNumber++;

            // As on the build side, CloseOrder returns before either leg is sent, and any failing
            // leg ends the task early.
            Task.Factory.StartNew(() =>
            {

                // Same leg ordering and early-exit rules as the open path.
                if (templateSetting.BuildCloseSetting.CloseIsFutureFirst)
                {
                    WriteLog(templateSetting.Name, "开始:期货下单 = " + futureEntrust.ContractCode, HSLogLevel.Notify);
                    SetOrderAction(CalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.LiquidationPosition, OrderNormalStocks, futureEntrust, SeiesNo, multiple);
                    FutureEntrustResponse TempResponse = new FutureEntrustResponse();
                    if (!ExFutureOrderActionIsSecceed(futureEntrust, out TempResponse))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    string FutuKey = ArbitrageHelper.GetFutureKey(TempResponse);
                    _container.OrderActionRegion.AddFutureKey(FutuKey, SeiesNo);
                    SetFutuWithdrawInfo(SeiesNo, TempResponse, true, true, futureEntrust);
                    arbitrageMethod.TwoSideFutureGetValue(CalcResult, futureEntrust, arbitrageData, multiple);
                    WriteLog(templateSetting.Name, "开始:批量组合下单 = " + CalcResult.CloseNormalStocks.Count.ToString(), HSLogLevel.Notify);
                    if (!ExSpotStautsOrderActionIsSecceed(OrderNormalStocks, SeiesNo))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    arbitrageMethod.SpotGetValue(CalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                }
                else
                {
                    WriteLog(templateSetting.Name, "开始:批量组合下单 = " + CalcResult.CloseNormalStocks.Count.ToString(), HSLogLevel.Notify);

                    SetOrderAction(CalcResult, arbitrageMethod, arbitrageData, orderAction, ArbitrageDirectionEnum.LiquidationPosition, OrderNormalStocks, futureEntrust, SeiesNo, multiple);
                    if (!ExSpotStautsOrderActionIsSecceed(OrderNormalStocks, SeiesNo))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    arbitrageMethod.SpotGetValue(CalcResult, OrderNormalStocks, arbitrageData, SeiesNo, multiple);
                    WriteLog(templateSetting.Name, "开始:期货下单 = " + futureEntrust.ContractCode, HSLogLevel.Notify);
                    FutureEntrustResponse TempResponse = new FutureEntrustResponse();
                    if (!ExFutureOrderActionIsSecceed(futureEntrust, out TempResponse))
                    {
                        ((FutureSpotArbitrage)Container).TradeMonitorRegion.PortfolioMonitorRegion.IsEnabled = true;
                        return;
                    }
                    string FutuKey = ArbitrageHelper.GetFutureKey(TempResponse);
                    _container.OrderActionRegion.AddFutureKey(FutuKey, SeiesNo);
                    SetFutuWithdrawInfo(SeiesNo, TempResponse, true, true, futureEntrust);
                    arbitrageMethod.TwoSideFutureGetValue(CalcResult, futureEntrust, arbitrageData, multiple);
                }
                AfterFuZhiMethod(CalcResult, arbitrageMethod, arbitrageData, orderAction, SeiesNo, multiple);
            });
        }
        #endregion

        #region 检查是否存在异常操作

        /// <summary>
        /// 现货篮子下单并判断结果
        /// </summary>
        /// <returns></returns>
        private bool ExSpotStautsOrderActionIsSecceed(List<StockEntrustRequest> OrderStocks,int batchOrder)
        {
            // An empty list means every stock was deselected or none was configured. In that case
            // no basket request is made.
            if (OrderStocks.Count == 0)
            {
                // The warning is logged and false returned, which ends the order task before the
                // other leg or the statistics.
                WriteLog(templateSetting.Name, "现货下单,合成股票列表为空", HSLogLevel.Warn);
                return false;
            }
            // Sends the whole basket in one call under batchOrder, tagged with the strategy ID,
            // template ID and the batch number as trigger ID.
            ComStockEntrustResponse com = SELLAFENContext.EntrustData.ComStockEntrust(OrderStocks, batchOrder, new TriggerInfos(_container.GetAccount(OptionGroupAccountType.StockCollective)) { ModelId=_container.strategyId, StrategyID=templateSetting.TemplateID, TriggerId=batchOrder.ToString(), TriggerInfo="区间套"}, true);
            // Withdraw info and entrust keys are recorded before the success check, so a partly
            // accepted basket is still tracked.
            SetStockWithdrawInfo(batchOrder, com, true, true, OrderStocks);
            AddSpotResponseToDic(com, batchOrder);
            // False only when no stock was accepted. Partial failures are logged inside the check
            // but still count as success.
            if (!CheckSpotFuturInfoIsSuccess(com))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 期货下单并判断结果
        /// </summary>
        /// <returns></returns>
        private bool ExFutureOrderActionIsSecceed( FutureEntrustRequest request,out FutureEntrustResponse response)
        {
            // A zero amount comes from a deselected leg or a configured amount of 0. The response
            // is then null, which BuildOrder and CloseOrder never read because they return first.
            if (request.EntrustAmount != 0)
            {
                request.ModelID = _container.strategyId;
                // TriggerId is empty for the futures leg, unlike the basket, which passes the
                // batch number.
                response = SELLAFENContext.EntrustData.FutuEntrust(request, new TriggerInfos(_container.GetAccount(OptionGroupAccountType.Future)) { ModelId=_container.strategyId, StrategyID=templateSetting.TemplateID, TriggerId="", TriggerInfo="区间套"}, true);
                // The futures result always reports success once a request was sent.
                return SummaryFutuOrderActionResult(response);
            }
            else
            {
                response = null;
                WriteLog(templateSetting.Name, "期货下单,数量为0不能下单", HSLogLevel.Warn);
                return false;
            }
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="str"></param>
        /// <param name="Operation"></param>
        private void WriteLog(string str, string Operation, HSLogLevel logLevel)
        {
            // Invoke blocks until the UI thread appends the line, and when already on the UI
            // thread WPF runs the delegate directly. Calls from the order task therefore wait for
            // the dispatcher each time.
            Application.Current.Dispatcher.Invoke(delegate
            {
                _container.LogRegion.AddLog("套利 : " + str + " - " + Operation, logLevel);
            });
        }

        #endregion

        #region 报单生成
        /// <summary>
        ///生成现货委托对象
        /// </summary>
        public void OrderActionObject(BasisMonitorCalc TempCalcResult, List<StockEntrustRequest> OrderNormalStocks, ArbitrageMethod arbitrageMethod, OrderAction orderAction, int SeiesNo, int multiple, ArbitrageDirectionEnum arbitrageDirectionEnum, OrderTypeEnum BuildCloseFlag = OrderTypeEnum.NormalTrade)
        {
            // ArbitrageMethod fills the stock part first. The template identity and resubmit times
            // are then stamped on the same OrderAction.
            arbitrageMethod.SetOrderActionObj(TempCalcResult, OrderNormalStocks, orderAction, SeiesNo, multiple, arbitrageDirectionEnum, BuildCloseFlag);

            orderAction.TemplateID = templateSetting.TemplateID;
            orderAction.TemplateName = templateSetting.Name;
            // Receives the base Container, the same object that SetContainer casts into
            // _container.
            orderAction.SetContainer(Container);
            orderAction.SpotWithdrawRemedyTime = templateSetting.SpotReSubmitTime;
            orderAction.FutureWithdrawRemedyTime = templateSetting.FutureReSubmitTime;
        }

        /// <summary>
        /// 生成期货委托对象
        /// </summary>
        public void FutureOrderActionObject(BasisMonitorCalc TempCalcResult, FutureEntrustRequest futureEntrust, ArbitrageMethod arbitrageMethod, OrderAction orderAction, int SeiesNo, int multiple, ArbitrageDirectionEnum arbitrageDirectionEnum, OrderTypeEnum BuildCloseFlag = OrderTypeEnum.NormalTrade)
        {
            // Futures counterpart. When SetOrderAction runs both builders, the template fields are
            // written twice with the same values.
            arbitrageMethod.SetFutureOrderActionObj(TempCalcResult, futureEntrust, orderAction, SeiesNo, multiple, arbitrageDirectionEnum, BuildCloseFlag);

            orderAction.TemplateID = templateSetting.TemplateID;
            orderAction.TemplateName = templateSetting.Name;
            orderAction.SetContainer(Container);
            orderAction.SpotWithdrawRemedyTime = templateSetting.SpotReSubmitTime;
            orderAction.FutureWithdrawRemedyTime = templateSetting.FutureReSubmitTime;
        }

        /// <summary>
        /// 生成组合交易的方案批量下单对象
        /// </summary>
        /// <param name="CalcResult"></param>
        /// <returns></returns>
        public List<StockEntrustRequest> BuildCombinationOrder(BasisMonitorCalc CalcResult, int multiple, ArbitrageTradeCategoriesEnum TradeCategories)
        {
            // Turns BuildNormalStocks into stock requests for multiple lots. Deselected stocks are
            // skipped, and amounts of 1,000,000 or more are split into 1,000,000 pieces plus a
            // remainder.
            List<StockEntrustRequest> OderNormalStocks = new List<StockEntrustRequest>();
            foreach (var item in CalcResult.BuildNormalStocks)
            {
                // A stock missing from Buildedic counts as selected. Only an explicit IsSelected
                // of false leaves it out.
                if (PortfolioInfo.Buildedic.ContainsKey(item.Code))
                {
                    if (PortfolioInfo.Buildedic[item.Code].IsSelected == false)
                    {
                        continue;
                    }
                }

                // The lookup key is code + ".SS." + new market code. It must match the keys in
                // buildStockValue, or the indexer throws.
                string StockKey = item.Code + ".SS." + CalcCommonFuncObj.GetNewMarketCode(item.Market);
                int TotleNum;
                // Portfolio trading uses OrderStockTotalAmount, and other categories use the
                // per-unit Amount, each times multiple.
                if (TradeCategories == ArbitrageTradeCategoriesEnum.PortfolioTrading)
                {
                    // Example: OrderStockTotalAmount 300 and multiple 4 give 1200.
                    TotleNum = CalcResult.buildStockValue[StockKey].OrderStockTotalAmount * multiple;
                }
                else
                {
                    // Other categories size by the per-unit Amount. Example: 100 × 3 = 300.
                    TotleNum = CalcResult.buildStockValue[StockKey].Amount * multiple;
                }

                // TempN is the number of full 1,000,000 chunks, and the loop runs TempN + 1 times
                // so the last pass holds the remainder.
                Int32 TempN = TotleNum / 1000000;
                // Amounts below 1,000,000 go out as one request with the whole total.
                if (TempN == 0)
                {
                    StockEntrustRequest Request = new StockEntrustRequest();

                    Request.EntrustBS = CalcResult.buildStockValue[StockKey].BsDirection == SecurityBsDirectionEnum.Buy ? EntrustBS.Buy : EntrustBS.Sell;
                    // The price comes from CalcOffsetPrice for this stock key, the build direction
                    // and the category.
                    Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, StockKey, ArbitrageDirectionEnum.BuildPosition, TradeCategories);
                    Request.StockCode = CalcResult.buildStockValue[StockKey].Code;
                    Request.ExchangeType = CalcResult.buildStockValue[StockKey].Market;
                    Request.EntrustProp = '0'.ToString();
                    Request.EntrustAmount = TotleNum;
                    Request.ModelID = _container.strategyId;
                    OderNormalStocks.Add(Request);
                }
                else
                {
                    // Example: a total of 2,500,000 gives TempN 2, which yields two requests of
                    // 1,000,000 and a last one of 500,000.
                    for (int i = 0; i < TempN + 1; i++)
                    {
                        StockEntrustRequest Request = new StockEntrustRequest();
                        Request.EntrustBS = CalcResult.buildStockValue[StockKey].BsDirection == SecurityBsDirectionEnum.Buy ? EntrustBS.Buy : EntrustBS.Sell;
                        Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, StockKey, ArbitrageDirectionEnum.BuildPosition, TradeCategories);
                        Request.StockCode = CalcResult.buildStockValue[StockKey].Code;
                        Request.ExchangeType = CalcResult.buildStockValue[StockKey].Market;
                        Request.EntrustProp = '0'.ToString();
                        Request.EntrustAmount = CalcResult.buildStockValue[StockKey].OrderStockTotalAmount * multiple;
                        // When the total is an exact multiple of 1,000,000, this zero remainder
                        // request is dropped.
                        if (i == TempN)
                        {
                            Request.EntrustAmount = TotleNum % 1000000;
                            if (Request.EntrustAmount == 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            Request.EntrustAmount = 1000000;
                        }
                        Request.ModelID = _container.strategyId;
                        OderNormalStocks.Add(Request);
                    }
                }
            }
            return OderNormalStocks;
        }

        /// <summary>
        /// 生成组合交易的方案批量平仓对象
        /// </summary>
        /// <param name="CalcResult"></param>
        /// <returns></returns>
        public List<StockEntrustRequest> CloseCombinationOrder(BasisMonitorCalc CalcResult, int multiple, ArbitrageTradeCategoriesEnum TradeCategories)
        {
            // Close twin of BuildCombinationOrder: CloseNormalStocks, Closedic selection and
            // closeStockValue, priced for LiquidationPosition.
            List<StockEntrustRequest> OderNormalStocks = new List<StockEntrustRequest>();
            foreach (var item in CalcResult.CloseNormalStocks)
            {
                // As on the build side, a stock missing from Closedic is included. Only an
                // explicit IsSelected of false skips it.
                if (PortfolioInfo.Closedic.ContainsKey(item.Code))
                {
                    if (PortfolioInfo.Closedic[item.Code].IsSelected == false)
                    {
                        continue;
                    }
                }
                // The key must match the entries in closeStockValue, or the indexers below fail.
                string StockKey = item.Code + ".SS." + CalcCommonFuncObj.GetNewMarketCode(item.Market);
                int TotleNum;

                if (TradeCategories == ArbitrageTradeCategoriesEnum.PortfolioTrading)
                {
                    TotleNum = CalcResult.closeStockValue[StockKey].OrderStockTotalAmount * multiple;
                }
                else
                {
                    // Example: a per-unit Amount of 100 and multiple 3 give 300.
                    TotleNum = CalcResult.closeStockValue[StockKey].Amount * multiple;
                }

                // Example: 999,999 gives TempN 0 and one request. 1,000,000 gives TempN 1 and the
                // split loop.
                Int32 TempN = TotleNum / 1000000;
                if (TempN == 0)
                {
                    StockEntrustRequest Request = new StockEntrustRequest();

                    Request.EntrustBS = CalcResult.closeStockValue[StockKey].BsDirection == SecurityBsDirectionEnum.Buy ? EntrustBS.Buy : EntrustBS.Sell;
                    Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, StockKey, ArbitrageDirectionEnum.LiquidationPosition, TradeCategories);
                    Request.StockCode = CalcResult.closeStockValue[StockKey].Code;
                    Request.ExchangeType = CalcResult.closeStockValue[StockKey].Market;
                    Request.EntrustProp = '0'.ToString();
                    Request.EntrustAmount = TotleNum;
                    Request.ModelID = _container.strategyId;
                    OderNormalStocks.Add(Request);
                }
                else
                {
                    // Each pass builds a full request. The last pass carries the remainder or is
                    // skipped when it is 0.
                    for (int i = 0; i < TempN + 1; i++)
                    {
                        StockEntrustRequest Request = new StockEntrustRequest();
                        Request.EntrustBS = CalcResult.closeStockValue[StockKey].BsDirection == SecurityBsDirectionEnum.Buy ? EntrustBS.Buy : EntrustBS.Sell;
                        Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, StockKey, ArbitrageDirectionEnum.LiquidationPosition, TradeCategories);
                        Request.StockCode = CalcResult.closeStockValue[StockKey].Code;
                        Request.ExchangeType = CalcResult.closeStockValue[StockKey].Market;
                        Request.EntrustProp = '0'.ToString();
                        Request.EntrustAmount = CalcResult.closeStockValue[StockKey].OrderStockTotalAmount * multiple;
                        if (i == TempN)
                        {
                            Request.EntrustAmount = TotleNum % 1000000;
                            // Here a zero remainder is dropped. Example: 2,000,000 gives exactly
                            // two requests.
                            if (Request.EntrustAmount == 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            Request.EntrustAmount = 1000000;
                        }
                        Request.ModelID = _container.strategyId;
                        OderNormalStocks.Add(Request);
                    }
                }
            }
            return OderNormalStocks;
        }
        /// <summary>
        /// 生成开仓批量下单对象
        /// </summary>
        /// <returns></returns>
        public FutureEntrustRequest BuildFutureOrder(BasisMonitorCalc CalcResult, int multiple, ArbitrageTradeCategoriesEnum TradeCategories)
        {
            // When the futures leg is deselected, the new request is returned with no fields set
            // here, and ExFutureOrderActionIsSecceed then declines to send it.
            FutureEntrustRequest Request = new FutureEntrustRequest();
            if (PortfolioInfo.BuildFuture.IsSelected == false)
            {
                return Request;
            }

            FullCode BuildCloseFullcodeObj = templateSetting.BuildCloseSetting.BuildFutureCode;
            string MarketType = CalcCommonFuncObj.GetNewMarketCode(BuildCloseFullcodeObj.Market);
            // FuKey follows the same code + ".SS." + market pattern as the stock keys and is what
            // CalcOffsetPrice looks up.
            string FuKey = BuildCloseFullcodeObj.ProdCode + ".SS." + MarketType;
            Request.ContractCode = BuildCloseFullcodeObj.ProdCode;
            Request.ExchangeType = MarketType;
            Request.EntrustAmount = templateSetting.BuildCloseSetting.BuildFutureAmount * multiple;
            // Portfolio trading sends configured lots × multiple. Other categories treat multiple
            // as the raw lot count.
            if (TradeCategories == ArbitrageTradeCategoriesEnum.PortfolioTrading)
            {
                // Example: BuildFutureAmount 2 and multiple 3 give 6 lots.
                Request.EntrustAmount = templateSetting.BuildCloseSetting.BuildFutureAmount * multiple;
            }
            else
            {
                // Outside portfolio trading, multiple is sent as the lot count itself.
                Request.EntrustAmount = multiple;
            }
            Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, FuKey, ArbitrageDirectionEnum.BuildPosition, TradeCategories);
            // The open/close and buy/sell fields come from buildFutureValue under
            // CalcResult.buildFutureCode, not from FuKey, so that entry must exist.
            Request.FuturesDirection = CalcResult.buildFutureValue[CalcResult.buildFutureCode].FutureOpneCloseDirection;
            Request.EntrustBS = CalcResult.buildFutureValue[CalcResult.buildFutureCode].FutureBsDirection;
            Request.ModelID = _container.strategyId;
            return Request;
        }
        /// <summary>
        /// 生成平仓批量下单对象
        /// </summary>
        /// <returns></returns>
        public FutureEntrustRequest CloseFutureOrder(BasisMonitorCalc CalcResult, int multiple, ArbitrageTradeCategoriesEnum TradeCategories)
        {
            FutureEntrustRequest Request = new FutureEntrustRequest();

            // A deselected close futures leg gets the request back with no fields set, so it is
            // not sent later.
            if (PortfolioInfo.ClosedFuture.IsSelected == false)
            {
                return Request;
            }

            FullCode BuildCloseFullcodeObj = templateSetting.BuildCloseSetting.CloseFutureCode;

            string MarketType = CalcCommonFuncObj.GetNewMarketCode(BuildCloseFullcodeObj.Market);
            string FuKey = BuildCloseFullcodeObj.ProdCode + ".SS." + MarketType;

            // The price is set before the amount. CalcOffsetPrice receives only the result, the
            // key, the direction and the category.
            Request.EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, FuKey, ArbitrageDirectionEnum.LiquidationPosition, TradeCategories);

            Request.ContractCode = BuildCloseFullcodeObj.ProdCode;
            Request.ExchangeType = MarketType;
            Request.ModelID = _container.strategyId;
            if (TradeCategories == ArbitrageTradeCategoriesEnum.PortfolioTrading)
            {
                // Example: CloseFutureAmount 1 and multiple 4 give 4 lots.
                Request.EntrustAmount = templateSetting.BuildCloseSetting.CloseFutureAmount * multiple;
            }
            else
            {
                Request.EntrustAmount = multiple;
            }
            // Direction fields come from closeFutureValue under closeFutureCode, which must be
            // present.
            Request.FuturesDirection = CalcResult.closeFutureValue[CalcResult.closeFutureCode].FutureOpneCloseDirection;
            Request.EntrustBS = CalcResult.closeFutureValue[CalcResult.closeFutureCode].FutureBsDirection;
            return Request;
        }
        #endregion

        #region 其他业务

        /// <summary>
        /// 判断当前是否可以操作套利项
        /// </summary>
        /// <returns></returns>
        public bool CheckTime()
        {
            // HHMM encoding: 14:05 gives 1405.
            int nowhour = System.DateTime.Now.Hour * 100 + System.DateTime.Now.Minute;

            // Returns true, after a log line and a blocking message box, when operating must be
            // refused, and false otherwise. Example: 09:15 gives 915 and is refused, 09:30 through
            // 15:00 are allowed, and 15:01 gives 1501 and is refused.
            if (nowhour < 930)
            {
                WriteLog(templateSetting.Name, "业务时间", HSLogLevel.Error);
                _container.MessageBox.Show("当前时间尚未开盘，不能操作套利器,请稍后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }
            else if (nowhour > 1500 && nowhour < 2359)
            {
                WriteLog(templateSetting.Name, "业务时间", HSLogLevel.Error);
                _container.MessageBox.Show("当前时间尚未开盘，不能操作套利器,请稍后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        ///  判断ETF盘口是否达标
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        public bool BuildETFPanKouDaDan(QuoteSnapshot quoteSnapshot)
        {
            // Finds the configured entry for the snapshot's code and sums the book amounts on one
            // side up to the configured depth. The result is true when the configured amount is at
            // least that sum. A code not in StockList returns false.
            foreach (var item in templateSetting.DetailHitSetting.StockList)
            {

                if (item.StockCode == quoteSnapshot.ProdCode)
                {
                    Handicap BuildHandicap = item.BuildHandicap;
                    int BuildAmount = item.BuildHandicapAmount;
                    // Reset for each matching entry, so the sum covers one entry's depth only.
                    int TempAmount = 0;
                    // A handicap of exactly 10 or 20 sums nothing, so any non-negative amount
                    // passes.
                    if ((int)BuildHandicap >= 10 && (int)BuildHandicap < 20)
                    {
                        // Values 10 to 19 index BidInfos from 0, so 13 sums levels 0, 1 and 2.
                        // Example: bids of 100, 200 and 300 sum to 600, and BuildHandicapAmount
                        // 700 returns true.
                        for (int i = 10; i < (int)BuildHandicap; i++)
                        {
                            TempAmount += (Int32)quoteSnapshot.BidInfos[i - 10].Amount;
                        }
                        if (BuildAmount >= TempAmount)
                        {

                            return true;
                        }
                    }
                    else
                    {
                        // Any other value uses OfferInfos, offset by 20, so 22 sums levels 0 and
                        // 1. A value below 10 sums nothing and passes for any non-negative amount.
                        for (int i = 20; i < (int)BuildHandicap; i++)
                        {
                            TempAmount += (Int32)quoteSnapshot.OfferInfos[i - 20].Amount;
                        }
                        // A matching entry that fails does not end the search. A later entry with
                        // the same code can still return true.
                        if (BuildAmount >= TempAmount)
                        {

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  判断ETF盘口是否达标
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        public bool CloseETFPanKouDaDan(QuoteSnapshot quoteSnapshot)
        {
            // Same depth test as BuildETFPanKouDaDan, using CloseHandicap and CloseHandicapAmount
            // of the matching entry.
            foreach (var item in templateSetting.DetailHitSetting.StockList)
            {

                if (item.StockCode == quoteSnapshot.ProdCode)
                {
                    Handicap CloseHandicap = item.CloseHandicap;
                    int CloseAmount = item.CloseHandicapAmount;

                    int TempAmount = 0;
                    // The bid side is chosen by the 10 to 19 range, and every other value walks
                    // the offer side offset by 20.
                    if ((int)CloseHandicap >= 10 && (int)CloseHandicap < 20)
                    {
                        for (int i = 10; i < (int)CloseHandicap; i++)
                        {
                            TempAmount += (Int32)quoteSnapshot.BidInfos[i - 10].Amount;
                        }
                        if (CloseAmount >= TempAmount)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        for (int i = 20; i < (int)CloseHandicap; i++)
                        {
                            TempAmount += (Int32)quoteSnapshot.OfferInfos[i - 20].Amount;
                        }
                        if (CloseAmount >= TempAmount)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion


        /// <summary>
        /// 生成开仓停牌报警信息
        /// </summary>
        public void BuildSuspensionMessage(int multiple)
        {
            // Adds each halted build stock's amount to today's suspension list under a yyyyMMdd
            // key. The day entry is created if needed, and the store is saved after each stock.
            BasisMonitorCalc CalcResult = BasisMonitorItem.CalcResult;
            // Starts with a new day entry. The read below replaces it with the stored one if
            // today's key already exists.
            BuySellSuspensionSingle BuySellSuspensionObject = new BuySellSuspensionSingle();
            BuySellSuspensionObject.SuspensionStocks = new ObservableCollection<SuspensionStock>();
            BuySellSuspensionObject.TriggerDate = DateTime.Now.Date;
            try
            {
                // When today's key exists, BuySellSuspensionObject becomes the stored object
                // itself, so later adds go straight into it.
                BuySellSuspensionObject = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")];
            }
            catch
            {
            }
            SuspensionStock SuspensionObj;
            foreach (var item in CalcResult.BuildSuspendedStocks)
            {

                // The day key may be missing, in which case the indexer throws and the catch
                // treats the stock as not yet recorded.
                try
                {
                    SuspensionObj = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")].SuspensionStocks.Where(aa => aa.StockCode == item.Code).FirstOrDefault();
                }
                catch
                {
                    SuspensionObj = null;
                }

                // Null means this stock has no record today yet, whether the day exists or not.
                if (SuspensionObj == null)
                {
                    SuspensionStock Suspension = new SuspensionStock();
                    Suspension.StockCode = item.Code;
                    Suspension.StockName = item.Name;
                    // Example: Amount 100, OrderCopies 2 and multiple 3 record 600.
                    Suspension.TotalAmount = item.Amount * item.OrderCopies * multiple;
                    // Halted stocks carry the previous close as both their last and their
                    // suspension price.
                    Suspension.LastPrice = (double)item.LastQuote.PreClose;
                    Suspension.SuspensionPrice =(double) item.LastQuote.PreClose;
                    BuySellSuspensionObject.SuspensionStocks.Add(Suspension);
                    try
                    {
                        // Add throws if today's key already exists, and the catch then stores
                        // the same day entry again.
                        BuySellSuspensionObj.BuySellSuspensions.Add(DateTime.Now.ToString("yyyyMMdd"), BuySellSuspensionObject);
                    }
                    catch
                    {
                        BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")] = BuySellSuspensionObject;
                    }

                }
                else
                {


                    // The existing stock's position is reused, so the new record replaces it at
                    // that index in the day's collection.
                    int index = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")].SuspensionStocks.IndexOf(SuspensionObj);
                    SuspensionStock Suspension = new SuspensionStock();
                    Suspension.StockCode = item.Code;
                    Suspension.StockName = item.Name;
                    // The existing total plus the new amount. Example: 600 recorded earlier plus
                    // 200 gives 800.
                    Suspension.TotalAmount = SuspensionObj.TotalAmount + item.Amount * item.OrderCopies * multiple;
                    Suspension.LastPrice = (double)item.LastQuote.PreClose;
                    Suspension.SuspensionPrice = (double)item.LastQuote.PreClose;
                    SuspensionObj = Suspension;
                    // The index is taken from the stored day list, and BuySellSuspensionObject is
                    // that same stored object here, because today's key existed when the record
                    // was found.
                    BuySellSuspensionObject.SuspensionStocks[index] = Suspension;
                    BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")] = BuySellSuspensionObject;
                }

                // Save and SetContainer run once per halted stock, so an empty list saves nothing.
                BuySellSuspensionObj.Save();
                BuySellSuspensionObj.SetContainer(_container);

            }
        }
        /// <summary>
        /// 生成平仓停牌报警信息
        /// </summary>
        public void CloseSuspensionMessage(int multiple)
        {
            // Close-side record. Amounts are subtracted, so a stock opened and closed on the same
            // day nets toward zero, and the Market is stored as well.
            BasisMonitorCalc CalcResult = BasisMonitorItem.CalcResult;
            BuySellSuspensionSingle BuySellSuspensionObject = new BuySellSuspensionSingle();
            BuySellSuspensionObject.SuspensionStocks = new ObservableCollection<SuspensionStock>();
            try
            {
                BuySellSuspensionObject = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")];
            }
            catch
            {
            }
            SuspensionStock SuspensionObj;

            foreach (var item in CalcResult.CloseSuspendedStocks)
            {
                // TriggerDate is set on the day entry for each halted close stock.
                BuySellSuspensionObject.TriggerDate = DateTime.Now.Date;

                try
                {
                    SuspensionObj = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")].SuspensionStocks.Where(aa => aa.StockCode == item.Code).FirstOrDefault();
                }
                catch
                {
                    SuspensionObj = null;
                }


                // A stock not yet recorded today starts at a negative total.
                if (SuspensionObj == null)
                {

                    SuspensionStock Suspension = new SuspensionStock();
                    Suspension.StockCode = item.Code;
                    Suspension.Market = item.Market;
                    Suspension.StockName = item.Name;
                    // Example: Amount 100, OrderCopies 2 and multiple 1 record -200. A later build
                    // of 200 for the same stock brings it back to 0.
                    Suspension.TotalAmount = -item.Amount * item.OrderCopies * multiple;
                    Suspension.LastPrice = (double)item.LastQuote.PreClose;
                    Suspension.SuspensionPrice = (double)item.LastQuote.PreClose;
                    BuySellSuspensionObject.SuspensionStocks.Add(Suspension);
                    try
                    {
                        BuySellSuspensionObj.BuySellSuspensions.Add(DateTime.Now.ToString("yyyyMMdd"), BuySellSuspensionObject);
                    }
                    catch
                    {
                        BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")] = BuySellSuspensionObject;
                    }

                }
                else
                {


                    int index = BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")].SuspensionStocks.IndexOf(SuspensionObj);
                    SuspensionStock Suspension = new SuspensionStock();
                    Suspension.StockCode = item.Code;
                    Suspension.StockName = item.Name;
                    Suspension.Market = item.Market;
                    // Example: an existing 600 minus 200 gives 400.
                    Suspension.TotalAmount = SuspensionObj.TotalAmount - item.Amount * item.OrderCopies * multiple;
                    Suspension.LastPrice = (double)item.LastQuote.PreClose;
                    Suspension.SuspensionPrice = (double)item.LastQuote.PreClose;
                    SuspensionObj = Suspension;
                    BuySellSuspensionObject.SuspensionStocks[index] = Suspension;
                    BuySellSuspensionObj.BuySellSuspensions[DateTime.Now.ToString("yyyyMMdd")] = BuySellSuspensionObject;
                }


            }
            // Unlike the build side, the save happens once after the loop, and it also runs when
            // no stock was halted.
            BuySellSuspensionObj.Save();
            BuySellSuspensionObj.SetContainer(_container);

        }

        /// <summary>
        /// 设置持有者
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // Order matters: base.SetContainer runs first so that base.Container is set before the
            // direct cast, which throws InvalidCastException for any other container type.
            base.SetContainer(container);

            _container = (FutureSpotArbitrage)base.Container;


            // PortfolioInfo gets the same container before any order can add data to it.
            PortfolioInfo.SetContainer(container);

            //赋值套利件的停牌报警

            BuySellSuspensionObj = _container.BuySellSuspension;


            // Batch IDs persist to TradeAdapterID.txt under the container's root path.
            SaveTradeAdapterIDPath = System.IO.Path.Combine(((QCControl)base.Container).GetRootPath(), @".\TradeAdapterID.txt");

            // BasisMonitorItem receives the same container, so the calculation that fills
            // CalcResult and this template share it.
            BasisMonitorItem.SetContainer(container);
        }
        #region Event

        public event EntrustEventHandler EntrustEvent;

        /// <summary>
        /// Passes args to every attached handler and does nothing when none is attached.
        /// </summary>
        public void InvokeEntrust(EntrustArgs args)
        {
            if (EntrustEvent != null)
            {
                EntrustEvent(args);
            }
        }
        #endregion


        /// <summary>
        /// 通过传入的方向，生成单只股票委托对象
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <param name="flag"></param>
        /// <param name="ArbitrageTradeCategories"></param>
        public StockEntrustRequest OrderBuild(FullCode quoteSnapshot, ArbitrageDirectionEnum flag, ArbitrageTradeCategoriesEnum ArbitrageTradeCategories)
        {
            // Builds a single-stock request priced by CalcOffsetPrice for the given side. No
            // amount or ModelID is set here.
            string MKey = quoteSnapshot.ProdCode + ".SS." + CalcCommonFuncObj.GetNewMarketCode(quoteSnapshot.Market);

            BasisMonitorCalc CalcResult = BasisMonitorItem.CalcResult;

            double EntrustPrice = CalcCommonFuncObj.CalcOffsetPrice(CalcResult, MKey, flag, ArbitrageTradeCategories);

            StockAttributes TempStockAttribute;
            if (flag == ArbitrageDirectionEnum.BuildPosition)
            {
                // The key must exist in the chosen side's dictionary, or the indexer fails before
                // the request is built.
                TempStockAttribute = CalcResult.buildStockValue[MKey];

            }
            else
            {
                TempStockAttribute = CalcResult.closeStockValue[MKey];
            }

            StockEntrustRequest Request = new StockEntrustRequest
            {
                StockCode = quoteSnapshot.ProdCode,
                EntrustBS = TempStockAttribute.BsDirection == SecurityBsDirectionEnum.Buy ? EntrustBS.Buy : EntrustBS.Sell,
                EntrustPrice = EntrustPrice,
                ExchangeType = TempStockAttribute.Market,
                EntrustProp = '0'.ToString()
            };

            return Request;
        }


        /// <summary>
        /// Reports how many lots an automatic submission sent, with buildOrClose naming the side.
        /// It blocks until the UI thread has added the line.
        /// </summary>
        public void LogShow(string str, int multiple, string buildOrClose, HSLogLevel loglevel)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                _container.LogRegion.AddLog("套利器 : " + str + " - 成交笔数:" + buildOrClose + " " + multiple.ToString()+"笔", loglevel);
            });
        }




        #region 检查Order的正误

        /// <summary>
        /// 统计期货下单是否成功
        /// </summary>
        /// <param name="com"></param>
        /// <returns></returns>
        private bool SummaryFutuOrderActionResult(FutureEntrustResponse com)
        {
            return true;
        }


        /// <summary>
        /// 判断现货或者ETF篮子置回结果
        /// </summary>
        /// <param name="com">现货置回结果</param>
        /// <returns></returns>
        private bool CheckSpotFuturInfoIsSuccess(ComStockEntrustResponse com)
        {
            // Zero accepted stocks stops every plan of this template: each plan's UI flags are
            // reset to the startable state and SolutionsList is emptied. BuildSoluItem and
            // CloseSoluItem then return null until plans are added again.
            if (com.SuccessNum == 0)
            {
                // The first response's error is shown as the reason. This assumes at least one
                // response exists.
                WriteLog(templateSetting.Name, "现货及ETF篮子全部下单失败,失败原因:" + com.stockEntrustResponses[0].ErrorInfo + ",方案下单中断", HSLogLevel.Error);
                foreach (SolutionsItem item in SolutionsList)
                {
                    item.IsStart = true;
                    item.IsStop = false;
                    item.IsEnableDataGrid = true;
                    item.SolutionComboboxState = true;
                }
                SolutionsList.Clear();
                return false;
            }
            else
            {

                // A partial failure still returns true, so the other leg and the statistics
                // continue. Each stock with a non-empty error is logged.
                if (com.FailNum > 0)
                {
                    WriteLog(templateSetting.Name, com.FailNum.ToString() + "个下单失败", HSLogLevel.Error);

                    foreach (StockEntrustResponse TempRepsonse in com.stockEntrustResponses)
                    {
                        // Responses with null or empty ErrorInfo are not logged.
                        if (TempRepsonse.ErrorInfo == null)
                        {
                            continue;
                        }
                        if (TempRepsonse.ErrorInfo != "")
                        {
                            WriteLog(templateSetting.Name, TempRepsonse.StockCode + ":失败原因" + TempRepsonse.ErrorInfo, HSLogLevel.Error);
                        }


                    }

                }

                return true;
            }
        }




        #endregion

        #region Flush Batch

        /// <summary>
        /// 保存批次号
        /// </summary>
        /// <param name="GSeriesNo"></param>
        public void SaveOrderId(int GSeriesNo)
        {
            // Writes the given number as JSON to GSeriesID.txt under the container's root path.
            string fullPath = System.IO.Path.Combine(((QCControl)base.Container).GetRootPath(), @".\GSeriesID.txt");
            JsonHelper.Save<int>(GSeriesNo, fullPath);
        }



        /// <summary>
        /// Reads the last batch ID from TradeAdapterID.txt, not GSeriesID.txt. When the file holds
        /// nothing, the adapter's ID is used. Otherwise the ID is raised to at least 10000000 and
        /// then incremented by one. Example: 123 gives 10000001, and 10000050 gives 10000051.
        /// </summary>
        public void LoadOrderId()
        {
            string fullPath = System.IO.Path.Combine(((QCControl)base.Container).GetRootPath(), @".\TradeAdapterID.txt");
            string TmepSolutionID = JsonHelper.Read<string>(fullPath);
            // A null read means no saved ID, and the adapter's current ID is used unchanged.
            if (TmepSolutionID == null)
            {
                GSeriesNo = _container.TradeAdapter.GetID();
            }
            else
            {
                // The lock is on the local path string, so it serializes only with callers that
                // lock the same string instance.
                lock (fullPath)
                {
                    // Convert.ToInt32 throws FormatException if the file holds non-numeric text.
                    Int32 TempID = Convert.ToInt32(TmepSolutionID);
                    // Raising the value to at least 10000000 keeps the batch number at eight
                    // digits, which the Substring(4) in BeforeFuzhiMethod relies on.
                    if (TempID < 10000000)
                    {
                        TempID = 10000000;
                    }
                    GSeriesNo = TempID = TempID + 1;
                }
            }

        }

        #endregion

        #region 实现IDisposable
        private bool m_disposed;

        protected virtual void Dispose(bool disposing)
        {
            // m_disposed makes repeated calls return at once after the first.
            if (!m_disposed)
            {
                if (disposing)
                {

                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Stops the monitor task before disposing its result and the portfolio data. The later
        /// CalcResult access is not guarded by the null check above.
        /// </summary>
        public void Dispose()
        {
            if (this.BasisMonitorItem != null)
            {
                this.BasisMonitorItem.CancellationTask();
            }
            this.BasisMonitorItem.CalcResult.Dispose();
            PortfolioInfo.Dispose();
            Dispose(true);
        }
        #endregion
    }
}
