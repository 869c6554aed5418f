/*
 * Turns one computed basis-monitor result and a batch of order requests into the targets and order
 * instructions of an arbitrage run. The *GetValue methods fill an ArbitrageData object. Direction
 * 正向 reads the build-side settings and futures code, and any other direction reads the close side.
 * SpotGetValue merges stock requests per code into deal targets and totals suspended and
 * limit-up/limit-down stocks, while the three futures variants each set one futures target and
 * differ only in how its amount is derived. SetOrderActionObj and SetFutureOrderActionObj write
 * the same choices into an OrderAction, where BuildCloseFlag decides which of the stock leg and
 * the futures leg are filled. Apart from the container reference set in SetContainer and a
 * market-code helper, nothing is kept between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Core;
using SELLAFEN.Common;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace SELLAFEN.FutureSpotArbitrage 
{
    /// <summary>
    /// 套利成交上下文
    /// </summary>
    public class ArbitrageMethod : Region
    {
        /// <summary>
        /// Set from Container in SetContainer and stays null until that method has run.
        /// </summary>
        private FutureSpotArbitrage futureSpotArbitrage;
        /// <summary>
        /// Helper that converts an exchange type into the market code used in the stock-value
        /// lookup keys of SetOrderActionObj. It is created in the constructor, so it is ready
        /// before SetContainer is called.
        /// </summary>
        private CalcCommonFunc calcCommonFunc;
        public ArbitrageMethod()
        {
            calcCommonFunc = new CalcCommonFunc();
        }
        
        #region  接收现货套利任务
        /// <summary>
        /// 预估参与数量
        /// </summary>
        /// <param name="arbitrageData">启动套利任务对象</param>
        public void SpotGetValue(BasisMonitorCalc TempCalcResult, List<StockEntrustRequest> OrderNormalStocks, ArbitrageData arbitrageData, int SeiesNo, int multiple)
        {
            // A new dictionary is built on every call and assigned to
            // arbitrageData.DealTargetDict, so it replaces any targets from an earlier call
            // instead of merging with them. It stays empty when OrderNormalStocks is empty.
            Dictionary<string, DealTarget> tDealTargetDict = new Dictionary<string, DealTarget>();
            //涨停股票支数
            int tLimitUpStockCount = 0;
            //跌停股票支数
            int tLimitDownStockCount = 0;
            // The combination name is the build-side spot basket for 正向 and the close-side basket
            // for any other direction, matching the branch chosen below.
            arbitrageData.ArbitrageCombinationName = arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向 ? TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name : TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
            // Both branches set the same fields, each from its own side. With 2 futures lots per
            // basket and multiple 3, IndexAmount and PortfolioFutuNum both become 6, and
            // ForecastCash is the basket's forecast cash times 3.
            if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
            {
                //买入股票卖出股指
                //更新对应股票成交中的目标数量
                arbitrageData.IndexAmount = TempCalcResult.calcBuildCloseSetting.BuildFutureAmount * multiple;
                // The contract multiplier comes from the spot basket's index settings, not from
                // the futures code string.
                arbitrageData.FutuContractMultiplier = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Index.Multiplier;
                arbitrageData.PortfolioFutuNum = arbitrageData.IndexAmount;
                arbitrageData.ForecastCash = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.ForecastCash * multiple;
                //买入停牌股票市值
                double tBuySuspendedStockValue = 0.0;
                // Counts the suspended stocks, and the result is stored as
                // ArbitrageSuspendedStockNumber. An entry listed twice in BuildSuspendedStocks is
                // counted twice.
                int count = 0;
                // Only suspended stocks count toward the suspended value and count; they are not
                // part of OrderNormalStocks.
                foreach (StockAttributes tmpStockAttributes in TempCalcResult.BuildSuspendedStocks)
                {
                    // For example, two suspended stocks worth 400000 and 200000 give 600000, which
                    // is the total used in the point example below.
                    tBuySuspendedStockValue += tmpStockAttributes.LastMarketValue;
                    count++;
                }
                // Several requests for the same stock code are merged, so PendingAmount and
                // TargetDealAmount hold the sum, for example 300 and 200 shares give 500. The cast
                // to int drops any fraction.
                foreach (StockEntrustRequest tmpStockEntrustRequest in OrderNormalStocks)
                {
                    // A fresh target is made for every request, but it is discarded when the code
                    // is already in the dictionary. In that case the stored target is read,
                    // increased and written back.
                    DealTarget tDealTarget = new DealTarget();
                    if (tDealTargetDict.ContainsKey(tmpStockEntrustRequest.StockCode))
                    {
                        tDealTarget = tDealTargetDict[tmpStockEntrustRequest.StockCode];
                        tDealTarget.PendingAmount += tmpStockEntrustRequest.EntrustAmount;
                        tDealTarget.TargetDealAmount += tmpStockEntrustRequest.EntrustAmount;
                        tDealTargetDict[tmpStockEntrustRequest.StockCode] = tDealTarget;
                    }
                    else
                    {
                        tDealTarget.PendingAmount = tmpStockEntrustRequest.EntrustAmount;
                        tDealTarget.TargetDealAmount = tmpStockEntrustRequest.EntrustAmount;
                        tDealTargetDict.Add(tmpStockEntrustRequest.StockCode, tDealTarget);
                    }
                }
                // This is assigned after the loop, so the dictionary already holds the merged
                // totals for every requested code.
                arbitrageData.DealTargetDict = tDealTargetDict;
                // Suspended market value in index points for one basket of futures, not scaled by
                // multiple. For example 600000 / 2 lots / 300 multiplier = 1000 points. A zero
                // BuildFutureAmount gives Infinity or NaN, not an exception, because this is
                // double division.
                arbitrageData.ArbitrageSuspendedPoint = tBuySuspendedStockValue / TempCalcResult.calcBuildCloseSetting.BuildFutureAmount / TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Index.Multiplier;
                arbitrageData.ArbitrageSuspendedStockNumber = count;
                #region 计算涨跌停颗数
                // A stock is counted only if it also has an order request, so limit stocks left
                // out of the order are not counted.
                foreach (StockAttributes item in TempCalcResult.BuildNormalStocks)
                {
                    // FirstOrDefault returns null when no request carries this code. Only the
                    // existence of a request is tested; the request itself is not used.
                    StockEntrustRequest ser = OrderNormalStocks.Where(aa => aa.StockCode == item.Code).FirstOrDefault<StockEntrustRequest>();
                    if (ser != null)
                    {
                        // The two checks are separate ifs on a single state value, so each stock
                        // adds to at most one counter. Duplicate requests for one code count once,
                        // but a code listed twice in BuildNormalStocks counts twice.
                        if (item.State == SecurityStatusEnum.涨停)
                        {
                            tLimitUpStockCount += 1;
                        }
                        if (item.State == SecurityStatusEnum.跌停)
                        {
                            tLimitDownStockCount += 1;
                        }
                    }
                }   
                #endregion
            }
            else
            {
                // The reverse direction mirrors 正向 using CloseFutureAmount, CloseSpot and its
                // index multiplier. For example, 1 lot with multiple 4 gives IndexAmount 4.
                arbitrageData.IndexAmount = TempCalcResult.calcBuildCloseSetting.CloseFutureAmount * multiple;
                arbitrageData.FutuContractMultiplier = TempCalcResult.calcBuildCloseSetting.CloseSpot.Index.Multiplier;
                arbitrageData.PortfolioFutuNum = arbitrageData.IndexAmount;
                arbitrageData.ForecastCash = TempCalcResult.calcBuildCloseSetting.CloseSpot.ForecastCash * multiple;
                // Stock targets are built before the suspended total here, the reverse of the 正向
                // branch; the two steps are independent, so the order does not matter.
                foreach (StockEntrustRequest tmpStockEntrustRequest in OrderNormalStocks)
                {
                    DealTarget tDealTarget = new DealTarget();
                    if (tDealTargetDict.ContainsKey(tmpStockEntrustRequest.StockCode))
                    {
                        tDealTarget = tDealTargetDict[tmpStockEntrustRequest.StockCode];
                        tDealTarget.PendingAmount += tmpStockEntrustRequest.EntrustAmount;
                        tDealTarget.TargetDealAmount += tmpStockEntrustRequest.EntrustAmount;
                        tDealTargetDict[tmpStockEntrustRequest.StockCode] = tDealTarget;
                    }
                    else
                    {
                        tDealTarget.PendingAmount = tmpStockEntrustRequest.EntrustAmount;
                        tDealTarget.TargetDealAmount = tmpStockEntrustRequest.EntrustAmount;
                        tDealTargetDict.Add(tmpStockEntrustRequest.StockCode, tDealTarget);
                    }
                }
                // As in the 正向 branch, DealTargetDict is replaced by the targets merged in this
                // call.
                arbitrageData.DealTargetDict = tDealTargetDict;
                //卖出股票买入股指
                double tSellSuspendedStockValue = 0.0;
                int count = 0;
                // The suspended total here comes from CloseSuspendedStocks and the limit counts
                // below come from CloseNormalStocks, so this branch never reads the build-side
                // lists.
                foreach (StockAttributes tmpStockAttributes in TempCalcResult.CloseSuspendedStocks)
                {
                    tSellSuspendedStockValue += tmpStockAttributes.LastMarketValue;
                    count++;
                }
                // Same point conversion as the 正向 branch, using the close-side lots and
                // multiplier.
                arbitrageData.ArbitrageSuspendedPoint = tSellSuspendedStockValue / TempCalcResult.calcBuildCloseSetting.CloseFutureAmount / TempCalcResult.calcBuildCloseSetting.CloseSpot.Index.Multiplier;
                arbitrageData.ArbitrageSuspendedStockNumber = count;
                #region 计算涨跌停颗数
                // Same rule as the 正向 branch: a limit-up or limit-down stock counts only when
                // OrderNormalStocks has a request with its code.
                foreach (StockAttributes item in TempCalcResult.CloseNormalStocks)
                {
                    StockEntrustRequest ser = OrderNormalStocks.Where(aa => aa.StockCode == item.Code).FirstOrDefault<StockEntrustRequest>();
                    if (ser != null)
                    {
                        if (item.State == SecurityStatusEnum.涨停)
                        {
                            tLimitUpStockCount += 1;
                        }
                        if (item.State == SecurityStatusEnum.跌停)
                        {
                            tLimitDownStockCount += 1;
                        }
                    }
                }   
                #endregion
            }
            // Both counters start at zero on each call, so these fields are overwritten rather
            // than accumulated. When no stock matches a request, both become 0.
            arbitrageData.ArbitrageLimitUpStockNumber = tLimitUpStockCount;
            arbitrageData.ArbitrageLimitDownStockNumber = tLimitDownStockCount;
        }

        /// <summary>
        /// 计算套利执行次数
        /// </summary>
        /// <param name="OrderNormalStocks"></param>
        /// <param name="arbitrageData"></param>
        public void CalcEntureNumber(List<StockEntrustRequest> OrderNormalStocks,ArbitrageData arbitrageData)
        {
            // Holds the codes already counted in this call, so a code repeated in
            // OrderNormalStocks adds only once.
            List<string> dealStockCode = new List<string>();
            foreach (StockEntrustRequest tmpEntrustRequest in OrderNormalStocks)
            {
                if (!dealStockCode.Contains(tmpEntrustRequest.StockCode))
                {
                    // ArbitrageEntrustNumber is incremented here and never reset, so the result is
                    // its previous value plus the number of distinct codes. For example, a
                    // previous value of 2 and requests for codes A, B and A give 4.
                    arbitrageData.ArbitrageEntrustNumber++;
                    dealStockCode.Add(tmpEntrustRequest.StockCode);
                }
            }
        }
        /// <summary>
        /// 预估参与数量
        /// </summary>
        /// <param name="arbitrageData">启动套利任务对象</param>
        public void TwoSideFutureGetValue(BasisMonitorCalc TempCalcResult, FutureEntrustRequest futureEntrust, ArbitrageData arbitrageData, int multiple)
        {
            // This target is assigned to FutureTarget at the end of every path, so any earlier
            // futures target is replaced.
            DealTargetFutu tDealTargetFutu = new DealTargetFutu();
            // A zero request still records the contract and the combination name but sets the
            // target to 0. Any other amount, including negative ones, only selects the else
            // branch; the amount itself is not used, and the target comes from the basket lots
            // instead.
            if (futureEntrust.EntrustAmount == 0)
            {
                // The contract is the computed build futures code for 正向 and the close futures
                // code otherwise, in both the zero and the nonzero case.
                if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
                {
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.buildFutureCode;
                }
                else
                {
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.closeFutureCode;
                }
                tDealTargetFutu.TargetDealAmount = 0;
            }
            else {
                if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
                {
                    // 新的套利任务设置新目标数量
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.buildFutureCode;
                    // The target is basket lots times multiple, for example 2 × 3 = 6.
                    tDealTargetFutu.TargetDealAmount = (TempCalcResult.calcBuildCloseSetting.BuildFutureAmount) * (multiple);
                }
                else
                {
                    // 新的套利任务设置新目标数量
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.closeFutureCode;
                    // Close side: CloseFutureAmount times multiple, for example 1 × 5 = 5.
                    tDealTargetFutu.TargetDealAmount = (TempCalcResult.calcBuildCloseSetting.CloseFutureAmount) * (multiple);
                }
            }
            arbitrageData.FutureTarget = tDealTargetFutu;
        }

        //人工套利
        public void TwoSideManualFutureGetValue(BasisMonitorCalc TempCalcResult, FutureEntrustRequest futureEntrust, ArbitrageData arbitrageData, int multiple)
        {
            // Same shape as TwoSideFutureGetValue; only the way a nonzero target is derived
            // differs.
            DealTargetFutu tDealTargetFutu = new DealTargetFutu();
            if (futureEntrust.EntrustAmount == 0)
            {
                if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
                {
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.buildFutureCode;
                }
                else
                {
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.closeFutureCode;
                }
                tDealTargetFutu.TargetDealAmount = 0;
            }
            else
            {
                if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
                {
                    // 新的套利任务设置新目标数量
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.buildFutureCode;
                    // Here the target is multiple itself, not lots times multiple. With 2 lots per
                    // basket and multiple 3, the target is 3 rather than 6.
                    tDealTargetFutu.TargetDealAmount = multiple;
                }
                else
                {
                    // 新的套利任务设置新目标数量
                    arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
                    tDealTargetFutu.FutuContract = TempCalcResult.closeFutureCode;
                    tDealTargetFutu.TargetDealAmount = multiple;
                }
            }
            arbitrageData.FutureTarget = tDealTargetFutu;
        }
    
        /// <summary>
        /// 单边期货交易
        /// </summary>
        /// <param name="TempCalcResult"></param>
        /// <param name="futureEntrust"></param>
        /// <param name="arbitrageData"></param>
        /// <param name="SeiesNo"></param>
        /// <param name="multiple"></param>
        public void UnilateralFutureGetValue(BasisMonitorCalc TempCalcResult, FutureEntrustRequest futureEntrust, ArbitrageData arbitrageData, int SeiesNo, int multiple)
        {
            Dictionary<string, DealTarget> tDealTargetDict = new Dictionary<string, DealTarget>();
            DealTargetFutu tDealTargetFutu = new DealTargetFutu();
            // Stores SeiesNo on the task as StockBatchNo.
            arbitrageData.StockBatchNo = SeiesNo;
            if (arbitrageData.ArbitrageDirection == ArbitrageDirectionEnum.正向)
            {
                arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Name;
                // IndexAmount follows the basket (lots times multiple), while the futures target
                // below is the request's own EntrustAmount, so the two can differ. For example, 2
                // lots, multiple 3 and a request of 1 give IndexAmount 6 and a target of 1.
                arbitrageData.IndexAmount = TempCalcResult.calcBuildCloseSetting.BuildFutureAmount * multiple;
                arbitrageData.FutuContractMultiplier = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.Index.Multiplier;
                arbitrageData.PortfolioFutuNum = arbitrageData.IndexAmount;
                arbitrageData.ForecastCash = TempCalcResult.calcBuildCloseSetting.BuildSpotCode.ForecastCash * multiple;
                tDealTargetFutu.FutuContract = TempCalcResult.buildFutureCode;
                tDealTargetFutu.TargetDealAmount = futureEntrust.EntrustAmount;
            }
            else
            {
                arbitrageData.ArbitrageCombinationName = TempCalcResult.calcBuildCloseSetting.CloseSpot.Name;
                arbitrageData.IndexAmount = TempCalcResult.calcBuildCloseSetting.CloseFutureAmount * multiple;
                arbitrageData.FutuContractMultiplier = TempCalcResult.calcBuildCloseSetting.CloseSpot.Index.Multiplier;
                arbitrageData.PortfolioFutuNum = arbitrageData.IndexAmount;
                arbitrageData.ForecastCash = TempCalcResult.calcBuildCloseSetting.CloseSpot.ForecastCash * multiple;
                tDealTargetFutu.FutuContract = TempCalcResult.closeFutureCode;
                tDealTargetFutu.TargetDealAmount = futureEntrust.EntrustAmount;
            }
            // Replaces any earlier futures target. DealTargetDict is not touched by this method.
            arbitrageData.FutureTarget = tDealTargetFutu;
        }

        #endregion

        #region  发送订单上下文指令
        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="OrderNormalStocks"></param>
        /// <param name="orderAction"></param>
        /// <param name="SeiesNo"></param>
        public void SetOrderActionObj(BasisMonitorCalc TempCalcResult, List<StockEntrustRequest> OrderNormalStocks, OrderAction orderAction, int SeiesNo,int multiple,ArbitrageDirectionEnum arbitrageDirectionEnum, OrderTypeEnum BuildCloseFlag)
        {
            // Batch number, trigger time and direction are set on every call, whatever the flag,
            // so the trigger time always reflects the latest call.
            orderAction.BatchNo = SeiesNo;
            orderAction.ArbitrageTriggerTime = DateTime.Now;
            orderAction.Direction = arbitrageDirectionEnum;
            if (arbitrageDirectionEnum == ArbitrageDirectionEnum.正向)
            {
                // BuildCloseFlag picks the legs: 开仓 skips the futures order, 平仓 skips the stocks,
                // and any other value fills both. When a leg is skipped, whatever orderAction
                // already held for it is left unchanged.
                if (BuildCloseFlag != OrderTypeEnum.开仓)
                {
                    FutureOrderInfo tFutureOrderInfo = new FutureOrderInfo();
                    // With BuildFutureAmount 2 and multiple 3 the target is 6. Nothing has been
                    // filled yet, so all 6 lots start as pending in OnTradingAMount.
                    tFutureOrderInfo.TargetAmount = (TempCalcResult.calcBuildCloseSetting.BuildFutureAmount) * (multiple);
                    tFutureOrderInfo.BussinessAmount = 0;
                    tFutureOrderInfo.OnTradingAMount = tFutureOrderInfo.TargetAmount;
                    // The futures code must be "code.market"; without a dot, CodeMarket[1] throws
                    // IndexOutOfRangeException.
                    string[] CodeMarket = TempCalcResult.buildFutureCode.Split('.');
                    // Splitting on '.' gives the code before the first dot and the market after
                    // it. Any further parts are ignored.
                    tFutureOrderInfo.Code = CodeMarket[0];
                    tFutureOrderInfo.Market = CodeMarket[1];
                    tFutureOrderInfo.Offset = TempCalcResult.calcBuildCloseSetting.BuildFutureHandicapOffset;
                    tFutureOrderInfo.handicap = TempCalcResult.calcBuildCloseSetting.BuildFutureHandicap;
                    //期货笔数赋值
                    orderAction.futureOrder = tFutureOrderInfo;
                }

                if (BuildCloseFlag != OrderTypeEnum.平仓)
                {
                    // newOrderAction only tracks codes seen in this batch, so a code left in
                    // orderAction.OrderDic from an earlier batch is overwritten rather than added
                    // to.
                    OrderAction newOrderAction = new OrderAction();
                    // Requests are visited in list order. The first request for a code creates its
                    // entry, and later requests for that code only add to its TargetAmount.
                    foreach (StockEntrustRequest tmpEntrustRequest in OrderNormalStocks)
                    {
                        if (newOrderAction.OrderDic.ContainsKey(tmpEntrustRequest.StockCode))
                        {
                            // A repeated code in the batch adds its amount to the entry already
                            // built, so its target becomes the sum.
                            orderAction.OrderDic[tmpEntrustRequest.StockCode].TargetAmount += tmpEntrustRequest.EntrustAmount;
                        }
                        else
                        {
                            StockOrderInfo tStockOrderInfo = new StockOrderInfo();
                            tStockOrderInfo.TargetAmount = tmpEntrustRequest.EntrustAmount;
                            tStockOrderInfo.BussinessAmount = 0;
                            // newOrderAction.OrderDic and orderAction.OrderDic hold the same
                            // StockOrderInfo object for a code. That is why the addition made
                            // through orderAction.OrderDic for a repeated code lands on the entry
                            // built here.
                            tStockOrderInfo.OnTradingAMount = tStockOrderInfo.TargetAmount;
                            tStockOrderInfo.Code = tmpEntrustRequest.StockCode;
                            // Market keeps the raw ExchangeType, while the lookup key below uses
                            // the code returned by GetNewMarketCode.
                            tStockOrderInfo.Market = tmpEntrustRequest.ExchangeType;
                            string key = tmpEntrustRequest.StockCode + "." + calcCommonFunc.GetNewMarketCode(tmpEntrustRequest.ExchangeType);
                            // The key joins the stock code and the new market code;
                            // buildStockValue must contain it, or the indexer throws
                            // KeyNotFoundException.
                            tStockOrderInfo.Offset = TempCalcResult.buildStockValue[key].HandicapOffset;
                            tStockOrderInfo.handicap = TempCalcResult.buildStockValue[key].BuySellHandicap;
                            // Assigning through the indexer adds or replaces, so it does not throw
                            // for a code already in orderAction.OrderDic. The Add on
                            // newOrderAction cannot hit a duplicate because the ContainsKey check
                            // comes first.
                            orderAction.OrderDic[tmpEntrustRequest.StockCode]= tStockOrderInfo;
                            newOrderAction.OrderDic.Add(tmpEntrustRequest.StockCode, tStockOrderInfo);
                        }
                    }
                }
            }
            else
            {
                // In this direction the stock leg is built before the futures leg. The two write
                // separate fields, so the order does not change the result.
                if (BuildCloseFlag != OrderTypeEnum.平仓)
                {
                    OrderAction newOrderAction = new OrderAction();
                    foreach (StockEntrustRequest tmpEntrustRequest in OrderNormalStocks)
                    {
                        if (newOrderAction.OrderDic.ContainsKey(tmpEntrustRequest.StockCode))
                        {
                            orderAction.OrderDic[tmpEntrustRequest.StockCode].TargetAmount += tmpEntrustRequest.EntrustAmount;
                        }
                        else
                        {
                            StockOrderInfo tStockOrderInfo = new StockOrderInfo();
                            tStockOrderInfo.TargetAmount = tmpEntrustRequest.EntrustAmount;
                            tStockOrderInfo.BussinessAmount = 0;
                            tStockOrderInfo.OnTradingAMount = tStockOrderInfo.TargetAmount;
                            tStockOrderInfo.Code = tmpEntrustRequest.StockCode;
                            tStockOrderInfo.Market = tmpEntrustRequest.ExchangeType;
                            // Same key format as in the 正向 branch, but it is looked up in
                            // closeStockValue.
                            string key = tmpEntrustRequest.StockCode + "." + calcCommonFunc.GetNewMarketCode(tmpEntrustRequest.ExchangeType);
                            // A stock missing from closeStockValue falls back to the close-side
                            // handicap and offset from the settings instead of throwing.
                            if (TempCalcResult.closeStockValue.ContainsKey(key) == false)
                            {
                                tStockOrderInfo.Offset = TempCalcResult.calcBuildCloseSetting.CloseSpotHandicapOffset;
                                tStockOrderInfo.handicap = TempCalcResult.calcBuildCloseSetting.CloseSpotHandicap;
                            }
                            else
                            {
                                tStockOrderInfo.Offset = TempCalcResult.closeStockValue[key].HandicapOffset;
                                tStockOrderInfo.handicap = TempCalcResult.closeStockValue[key].BuySellHandicap;
                            }
                            orderAction.OrderDic[tmpEntrustRequest.StockCode]= tStockOrderInfo;
                            newOrderAction.OrderDic.Add(tmpEntrustRequest.StockCode, tStockOrderInfo);
                        }
                    }
                }
                // As in the 正向 branch, the futures leg is skipped only for 开仓.
                if (BuildCloseFlag != OrderTypeEnum.开仓)
                {
                    FutureOrderInfo tFutureOrderInfo = new FutureOrderInfo();
                    // CloseFutureAmount times multiple, for example 1 × 4 = 4 lots, all pending at
                    // first.
                    tFutureOrderInfo.TargetAmount = (TempCalcResult.calcBuildCloseSetting.CloseFutureAmount) * (multiple);
                    tFutureOrderInfo.BussinessAmount = 0;
                    tFutureOrderInfo.OnTradingAMount = tFutureOrderInfo.TargetAmount;
                    // The close futures code follows the same "code.market" rule: a code without a
                    // dot makes CodeMarket[1] throw.
                    string[] CodeMarket = TempCalcResult.closeFutureCode.Split('.');
                    tFutureOrderInfo.Code = CodeMarket[0];
                    tFutureOrderInfo.Market = CodeMarket[1];
                    tFutureOrderInfo.Offset = TempCalcResult.calcBuildCloseSetting.CloseFutureHandicapOffset;
                    tFutureOrderInfo.handicap = TempCalcResult.calcBuildCloseSetting.CloseFutureHandicap;
                    //期货笔数赋值
                    orderAction.futureOrder = tFutureOrderInfo;
                }
            }
        }
        ///  <summary>
        ///期货数量目标值管理
        ///  </summary>
        ///  <param name="OrderNormalStocks"></param>
        ///  <param name="orderAction"></param>
        ///  <param name="SeiesNo"></param>
        public void SetFutureOrderActionObj(BasisMonitorCalc TempCalcResult, FutureEntrustRequest futureEntrust, OrderAction orderAction, int SeiesNo, int multiple, ArbitrageDirectionEnum arbitrageDirectionEnum, OrderTypeEnum BuildCloseFlag)
        {
            // Sets the same header fields as SetOrderActionObj. This method never touches
            // OrderDic, so a 开仓 call changes only these three fields.
            orderAction.BatchNo = SeiesNo;
            orderAction.ArbitrageTriggerTime = DateTime.Now;
            orderAction.Direction = arbitrageDirectionEnum;
            if (arbitrageDirectionEnum == ArbitrageDirectionEnum.正向)
            {
                // The futures order is set only when the flag is not 开仓, in either direction.
                if (BuildCloseFlag != OrderTypeEnum.开仓)
                {
                    FutureOrderInfo tFutureOrderInfo = new FutureOrderInfo();
                    // The target is the request's amount exactly as given; multiple is not applied
                    // here, unlike in SetOrderActionObj.
                    tFutureOrderInfo.TargetAmount = futureEntrust.EntrustAmount;
                    tFutureOrderInfo.BussinessAmount = 0;
                    tFutureOrderInfo.OnTradingAMount = tFutureOrderInfo.TargetAmount;
                    string[] CodeMarket = TempCalcResult.buildFutureCode.Split('.');
                    tFutureOrderInfo.Code = CodeMarket[0];
                    tFutureOrderInfo.Market = CodeMarket[1];
                    // Uses the build-side handicap and offset for 正向, and the close-side ones for
                    // the other direction, as SetOrderActionObj does.
                    tFutureOrderInfo.handicap = TempCalcResult.calcBuildCloseSetting.BuildFutureHandicap;
                    tFutureOrderInfo.Offset = TempCalcResult.calcBuildCloseSetting.BuildFutureHandicapOffset;
                    //期货笔数赋值
                    orderAction.futureOrder = tFutureOrderInfo;
                }
            }
            else
            {
                if (BuildCloseFlag != OrderTypeEnum.开仓)
                {
                    FutureOrderInfo tFutureOrderInfo = new FutureOrderInfo();
                    tFutureOrderInfo.TargetAmount = futureEntrust.EntrustAmount;
                    tFutureOrderInfo.BussinessAmount = 0;
                    tFutureOrderInfo.OnTradingAMount = tFutureOrderInfo.TargetAmount;
                    string[] CodeMarket = TempCalcResult.closeFutureCode.Split('.');
                    tFutureOrderInfo.Code = CodeMarket[0];
                    tFutureOrderInfo.Market = CodeMarket[1];
                    tFutureOrderInfo.handicap = TempCalcResult.calcBuildCloseSetting.CloseFutureHandicap;
                    tFutureOrderInfo.Offset = TempCalcResult.calcBuildCloseSetting.CloseFutureHandicapOffset;
                    //期货笔数赋值
                    orderAction.futureOrder = tFutureOrderInfo;
                }
            }
        }

        #endregion

        /// <summary>
        /// Called with the hosting container. Afterwards the class holds a typed reference to it in
        /// futureSpotArbitrage.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            // The base call runs first so that Container is already set when it is cast below.
            base.SetContainer(container);
            // Container must be a FutureSpotArbitrage, or this cast throws InvalidCastException.
            futureSpotArbitrage = (FutureSpotArbitrage)Container;
            TradeAdapter tradeAdapter = futureSpotArbitrage.TradeAdapter;
        }
        
    }
}
