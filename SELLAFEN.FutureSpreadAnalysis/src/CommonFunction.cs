/*
 * Static helpers for a futures spread monitor. Each leg group is valued as the sum of Number ×
 * price × Multiple, and the A and B totals are substituted into the strategy's formula text, which
 * a shared DataTable then evaluates. Other helpers load minute or daily k-lines per leg for a set
 * of common dates and intersect the legs' trading sections. CalculateValueByTime drives the
 * per-time path: it writes each leg's bar close into LatestPrice, then calls
 * CalculateMultiBuySellPrice, which reads those leg fields back. Trading sections are cached per
 * stock code in GlobalParamsQT.TradeSectionsDic, and GlobalParamsQT.TradeParam.Average serves as
 * the window length for averages and the smoothing parameter of the LLT filter.
 */
using SELLAFEN.Common.ConstantDefinition;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// All members are static, so the fields below are shared by every caller in the process.
    /// </summary>
    public class CommonFunction
    {
        /// <summary>
        /// Serializes callers of GetAllDatesKLineInfo; no other method here takes this lock.
        /// </summary>
        static object _lock = new object();

        public static List<double> LatestValueList = new List<double>();

        /// <summary>
        /// Holds no rows or columns; it is used only as an expression evaluator through Compute
        /// with an empty filter, and this one instance serves every formula evaluation in the
        /// class.
        /// </summary>
        private static DataTable _dataTable = new DataTable();


        /// <summary>
        /// 计算品种波动率
        /// </summary>
        /// <param name="latestPriceDic">历史价格数据，按照时间顺序，从远到近 </param>
        /// <param name="minuteCount">计算波动率的分钟数</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? CalculateHistoryVolatility<T>(T latestPriceDic, int minuteCount) where T : IDictionary<DateTime, double>
        {
            // Every failure returns NaN rather than null, so the double? result of this method is
            // never null.
            if (latestPriceDic == null || latestPriceDic.Count == 0)
                return double.NaN;

            // The gate tests TradeParam.Average, not minuteCount: when the averaging window is
            // zero or negative, no volatility is reported even if enough prices exist.
            if (GlobalParamsQT.TradeParam.Average <= 1e-8)
                return double.NaN;

            var latestPrices = latestPriceDic.Values.ToList();
            // Takes the last minuteCount values, so the dictionary must enumerate in time order.
            // If minuteCount exceeds Count, NaN is returned.
            if (latestPrices.Count < minuteCount) return double.NaN;
            // Example: 30 values with minuteCount 10 take indices 20 to 29. A minuteCount of 0
            // passes the check and yields an empty range, for which StDev returns 0. A negative
            // minuteCount also passes the check and makes GetRange throw.
            var valueList = latestPrices.GetRange(latestPrices.Count - minuteCount, minuteCount);
            return StDev(valueList);//歷史波動(手動計算)
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? CalculateHistoryVolatility(List<double> values)
        {
            // Unlike the generic overload, this one applies no TradeParam.Average gate and uses
            // the whole list.
            if (values == null || values.Count == 0)
                return double.NaN;

            return StDev(values);//歷史波動(手動計算)
        }

        /// <summary>
        /// 根据内存k线计算指定时间处的% 净差值，最新价格，卖价，买价
        /// </summary>
        /// <param name="allKLineInfoDictionary"></param>
        /// <param name="time"></param>
        /// <param name="currentItem"></param>
        /// <param name="whetherShow"></param>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateValueByTime(Dictionary<string, 
            Dictionary<DateTime, KLineInfo>> allKLineInfoDictionary, DateTime time, 
            FutureSpreadMonitorItem currentItem, 
            out bool whetherShow, out FutureSpreadChartData data)
        {
            // data keeps default values unless the loop completes; every early return below leaves
            // data unfilled and sets whetherShow to false.
            data = new FutureSpreadChartData();
            whetherShow = true;
            // Each leg needs a bar at exactly this time with a non-zero close. The first leg that
            // fails stops the loop, and legs already visited keep the close price written into
            // them.
            foreach (var detail in currentItem.StrategyDetailList)
            {

                Dictionary<DateTime, KLineInfo> stockKLineDic = new Dictionary<DateTime, KLineInfo>();
                KLineInfo kLine = new KLineInfo();
                // TryGetValue overwrites the initial values above, so a missing stock code leaves
                // stockKLineDic null and a missing time leaves kLine null.
                allKLineInfoDictionary.TryGetValue(detail.StockCode, out stockKLineDic);
                if (stockKLineDic != null)
                {
                    stockKLineDic.TryGetValue(time, out kLine);
                }
                else
                {
                    whetherShow = false;
                    return;
                }

                if (kLine != null)
                {
                    // Only LatestPrice comes from the bar; the buy, sell, settlement and pre-close
                    // fields read by CalculateMultiBuySellPrice keep whatever values the legs
                    // already hold.
                    detail.LatestPrice = kLine.ClosePrice;
                    if (detail.LatestPrice == 0)
                    {
                        whetherShow = false;
                        return;
                    }
                }
                else
                {
                    whetherShow = false;
                    return;
                }
            }

            // This call must come after the loop, because it reads the LatestPrice values just
            // written into every leg. It also overwrites the strategy's buy, sell, settlement,
            // pre-close and change values as a side effect.
            CalculateMultiBuySellPrice(currentItem);
            data.LatestPrice = Convert.ToDouble(currentItem.LatestPrice);
        }

        /// <summary>
        /// The strategy's formula over the legs A and B that CommonFunction replaces with their values:
        /// operator "-" gives a difference and anything else a ratio, leg A weighted by the first
        /// coefficient and leg B by the second.
        /// </summary>
        public static string SpreadFormula(decimal firstNumber, string operatorText, decimal secondNumber)
        {
            // Example: (2, "-", 3) gives "(2*A-3*B)", and (2, "/", 3) gives "(2*A)/(3*B)"; the
            // coefficients are written with decimal.ToString.
            return operatorText == "-" ? "(" + firstNumber + "*A-" + secondNumber + "*B)" : "(" + firstNumber + "*A)/(" + secondNumber + "*B)";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal CalculatePrice(Params param, List<FutureSpreadItemDetail> detailList)
        {

            // The formula text is the only expression evaluated; the letters A and B inside it are
            // replaced textually below.
            var  finalPrice = param.Formula;
            var priceDic = new Dictionary<string, decimal>();
            // Legs are grouped by Leg, and a detail with any other LegState counts toward neither
            // A nor B.
            var vSetAList = detailList.Where(x => x.Leg == LegState.OneLeg).ToList();
            var vSetBList = detailList.Where(x => x.Leg == LegState.TwoLeg).ToList();

           
            var priceA = GetStrategyDetailMarketValue(PriceType.Latest, vSetAList);
            var priceB = GetStrategyDetailMarketValue(PriceType.Latest, vSetBList);

            // With the Pow operator and a zero B total, 0 is returned without evaluating the
            // expression.
            if (priceB == 0 && param.TwoLegOperator == ArithmeticOperator.Pow)
                return 0;

            priceDic.Add("A", priceA);
            priceDic.Add("B", priceB);
            // Replace substitutes every occurrence of each letter in the formula, so A and B must
            // not appear in it for any other purpose. Example: "(1*A-2*B)" with A 4500 and B 2200
            // becomes "(1*4500-2*2200)", which evaluates to 100.
            foreach (var item in priceDic)
            {
                if (item.Key == null || item.Key == "") continue;
                finalPrice = finalPrice.Replace(item.Key, item.Value.ToString());
            }
            // Compute returns an object whose numeric type depends on the expression;
            // Convert.ToDecimal normalizes it, and the ?? covers only a null result.
            return Convert.ToDecimal(_dataTable.Compute(finalPrice, "") ?? 0);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal GetStrategyDetailMarketValue(PriceType price, List<FutureSpreadItemDetail> list)
        {
            // Sums Number × chosen price × Multiple over the list. Example: legs (Number 2, price
            // 4500, Multiple 10) and (Number 1, price 300, Multiple 5) give 90000 + 1500 = 91500.
            // An empty list, or a PriceType not handled below, gives 0.
            decimal value = 0;

            if (price == PriceType.Buy)
            {
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.FirstBuyPrice * detail.Multiple;
                }
            }
            else if (price == PriceType.Sell)
            {
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.FirstSellPrice * detail.Multiple;
                }
            }
            else if (price == PriceType.Latest)
            {
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.LatestPrice * detail.Multiple;
                }
            }
            else if (price == PriceType.Pre)
            {
                // PriceType.Pre reads each leg's SettlementPrice.
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.SettlementPrice * detail.Multiple;
                }
            }
            else if (price == PriceType.Close)
            {
                // PriceType.Close reads each leg's PreClosePrice, not a current close.
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.PreClosePrice * detail.Multiple;
                }
            }
            else if (price == PriceType.Avg)
            {
                foreach (var detail in list)
                {
                    value += Convert.ToDecimal(detail.Number) * detail.AvgPrice * detail.Multiple;
                }
            }
            return value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateMultiBuySellPrice(FutureSpreadMonitorItem strategy)
        {
            // Params and its Formula must be set. The null-conditional reads only turn a missing
            // Params into null strings, and the Replace calls below then throw on them.
            string operatorString = strategy.Params?.TwoLegOperator;
            string strBuyPrice = strategy.Params?.Formula;
            bool buyError = false;
            string strSellPrice = strategy.Params?.Formula;
            bool sellError = false;
            string strLatestPrice = strategy.Params?.Formula;
            bool latestError = false;
            string strPreSettlementPrice = strategy.Params?.Formula;
            bool preSettlementError = false;
            string strPreClosePrice = strategy.Params?.Formula;
            bool preCloseError = false;
            Dictionary<string, decimal> buyPriceDic = new Dictionary<string, decimal>();
            Dictionary<string, decimal> sellPriceDic = new Dictionary<string, decimal>();
            Dictionary<string, decimal> latestPriceDic = new Dictionary<string, decimal>();
            Dictionary<string, decimal> preSettlementDic = new Dictionary<string, decimal>();
            Dictionary<string, decimal> preCloseDic = new Dictionary<string, decimal>();
            var vSetAList = strategy.StrategyDetailList.Where(x => x.Leg == LegState.OneLeg).ToList();
            var vSetBList = strategy.StrategyDetailList.Where(x => x.Leg == LegState.TwoLeg).ToList();


            // Each leg group is valued five ways here; only the pairs chosen below go into each
            // formula.
            var vSetABuyPrice = GetStrategyDetailMarketValue(PriceType.Buy, vSetAList);
            var vSetASellPrice = GetStrategyDetailMarketValue(PriceType.Sell, vSetAList);
            var vSetBBuyPrice = GetStrategyDetailMarketValue(PriceType.Buy, vSetBList);
            var vSetBSellPrice = GetStrategyDetailMarketValue(PriceType.Sell, vSetBList);
            var vSetALatestPrice = GetStrategyDetailMarketValue(PriceType.Latest, vSetAList);
            var vSetBLatestPrice = GetStrategyDetailMarketValue(PriceType.Latest, vSetBList);
            var vSetAPreClosePrice = GetStrategyDetailMarketValue(PriceType.Close, vSetAList);
            var vSetBPreClosePrice = GetStrategyDetailMarketValue(PriceType.Close, vSetBList);
            var vSetAPrePrice = GetStrategyDetailMarketValue(PriceType.Pre, vSetAList);
            var vSetBPrePrice = GetStrategyDetailMarketValue(PriceType.Pre, vSetBList);

            latestPriceDic.Add("A", vSetALatestPrice);
            latestPriceDic.Add("B", vSetBLatestPrice);
            // Each error flag marks the Pow operator together with a zero B total; the matching
            // price is then set to 0, and its expression is never evaluated.
            latestError = operatorString == ArithmeticOperator.Pow && vSetBLatestPrice == 0;
            buyPriceDic.Add("A", vSetABuyPrice);
            // The spread's buy price pairs leg A's buy total with leg B's sell total, and the sell
            // price below does the reverse. Each zero check tests the B total that its own variant
            // uses.
            buyPriceDic.Add("B", vSetBSellPrice);
            buyError = operatorString == ArithmeticOperator.Pow && vSetBSellPrice == 0;
            sellPriceDic.Add("A", vSetASellPrice);
            sellPriceDic.Add("B" , vSetBBuyPrice);
            sellError = operatorString == ArithmeticOperator.Pow && vSetBBuyPrice == 0;

            preCloseDic.Add("A", vSetAPreClosePrice);
            preCloseDic.Add("B", vSetBPreClosePrice);
            preCloseError = operatorString == ArithmeticOperator.Pow && vSetBPreClosePrice == 0;
            preSettlementDic.Add("A", vSetAPrePrice);
            preSettlementDic.Add("B", vSetBPrePrice);
            preSettlementError = operatorString == ArithmeticOperator.Pow && vSetBPrePrice == 0;

            // Each formula copy is substituted separately, so the five results are independent
            // evaluations of the same expression.
            foreach (var item in buyPriceDic)
            {
                if (item.Key == null || item.Key == "") continue;
                strBuyPrice = strBuyPrice.Replace(item.Key, item.Value.ToString());
            }
            foreach (var item in sellPriceDic)
            {
                if (item.Key == null || item.Key == "") continue;
                strSellPrice = strSellPrice.Replace(item.Key, item.Value.ToString());
            }
            foreach (var item in latestPriceDic)
            {
                if (item.Key == null || item.Key == "") continue;
                strLatestPrice = strLatestPrice.Replace(item.Key, item.Value.ToString());
            }
            foreach (var item in preCloseDic)
            {
                if (item.Key == null || item.Key == "") continue;
                strPreClosePrice = strPreClosePrice.Replace(item.Key, item.Value.ToString());
            }
            foreach (var item in preSettlementDic)
            {
                if (item.Key == null || item.Key == "") continue;
                strPreSettlementPrice = strPreSettlementPrice.Replace(item.Key, item.Value.ToString());
            }
            strategy.BuyPrice = Convert.ToDecimal(buyError ? 0 : _dataTable.Compute(strBuyPrice, ""));
            strategy.SellPrice = Convert.ToDecimal(sellError ? 0 : _dataTable.Compute(strSellPrice, ""));
            strategy.LatestPrice = Convert.ToDecimal(latestError ? 0 : _dataTable.Compute(strLatestPrice, ""));
            strategy.PreSettlementPrice = Convert.ToDecimal(preSettlementError ? 0 : _dataTable.Compute(strPreSettlementPrice, ""));
            strategy.PreClosePrice = Convert.ToDecimal(preCloseError ? 0 : _dataTable.Compute(strPreClosePrice, ""));
            // Change is the absolute gap between the latest and settlement-based prices, so its
            // sign is lost: a latest of 100 or 140 against 120 both give 20.
            strategy.Change = Math.Abs(strategy.LatestPrice - strategy.PreSettlementPrice);
        }
       

       

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalculateMultiClosePrice(FutureSpreadMonitorItem strategy)
        {
            // Params is dereferenced directly here, so a strategy without Params throws.
            string strClosePrice = strategy.Params.Formula;
            Dictionary<string, decimal> closePriceDic = new Dictionary<string, decimal>();
            var vSetAList = strategy.StrategyDetailList.Where(x => x.Leg == LegState.OneLeg).ToList();
            var vSetBList = strategy.StrategyDetailList.Where(x => x.Leg == LegState.TwoLeg).ToList();


            // PriceType.Close reads each leg's PreClosePrice field, the same inputs that produce
            // PreClosePrice in CalculateMultiBuySellPrice.
            var vSetAClosePrice = GetStrategyDetailMarketValue(PriceType.Close, vSetAList);
            var vSetBClosePrice = GetStrategyDetailMarketValue(PriceType.Close, vSetBList);

            closePriceDic.Add("A", vSetAClosePrice);
            closePriceDic.Add("B", vSetBClosePrice);
            bool closeError = strategy.Params.TwoLegOperator == ArithmeticOperator.Pow && vSetBClosePrice == 0;
            // With the Pow operator and a zero B total, the expression is not evaluated and
            // ClosePrice is 0.
            if ( closeError)
            {
                strategy.ClosePrice = 0;
            }
            else
            {
                foreach (var item in closePriceDic)
                {
                    if (item.Key == null || item.Key == "") continue;
                    strClosePrice = strClosePrice.Replace(item.Key, item.Value.ToString());
                }
                strategy.ClosePrice = Convert.ToDecimal(_dataTable.Compute(strClosePrice, ""));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, Dictionary<DateTime, KLineInfo>> GetAllDatesKLineInfo(FutureSpreadMonitorItem strategy, List<int> dates, List<TradeSection> tradeSections)
        {
            // The whole load runs under the static lock, so concurrent callers fetch bars one at a
            // time.
            lock (_lock)
            {
                Dictionary<string, Dictionary<DateTime, KLineInfo>> stockKLineInfoDic = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
                foreach (var detail in strategy.StrategyDetailList)
                {
                    try
                    {
                        Dictionary<DateTime, KLineInfo> kLineInfoDic = new Dictionary<DateTime, KLineInfo>();
                        // The market is the part of MarketNo before the first dot. The code is
                        // upper-cased for the quote query, while the result is keyed by the
                        // original StockCode.
                        var kLines = GetKLinesMinuteByDays(detail.StockCode.ToUpper(), detail.MarketNo.Split('.').FirstOrDefault(), dates);
                        // A leg with no bars is left out of the result, and CalculateValueByTime
                        // treats a missing code as a reason to hide the point.
                        if (kLines is null || kLines.Count <= 0)
                        {
                            continue;

                        }
                        foreach (var item in kLines)
                        {
                            // Only bars whose HHmm time falls inside one of the given sections are
                            // kept, such as a list built by GetMixedTradeTime.
                            if (!IsInMixtedTradeTime(item.DateTime, tradeSections))
                                continue;
                            // Add throws on a repeated bar time; the catch below then logs the
                            // exception and omits the whole leg.
                            kLineInfoDic.Add(item.DateTime, item);
                        }
                        // When two legs share a stock code, the first leg's bars are kept.
                        if (!stockKLineInfoDic.ContainsKey(detail.StockCode)) stockKLineInfoDic.Add(detail.StockCode, kLineInfoDic);
                    }
                    catch (Exception ex)
                    {

                        SELLAFENUserContext.Logger.LogException(ex);
                    }
                }
                return stockKLineInfoDic;


            }

        }

        /// <summary>
        /// 获取指定日期中的k线
        /// </summary>
        /// <param name="code"></param>
        /// <param name="market"></param>
        /// <param name="dates"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KLineInfo> GetKLinesMinuteByDays(string code, string market, List<int> dates)
        {
            try
            {
                List<KLineInfo> kLines = new List<KLineInfo>();

                // One query per date, with the same start and end date; bars are appended in the
                // order of dates.
                foreach (var date in dates)
                {
                    try
                    {
                        // Requests 1-minute bars with no price adjustment.
                        var temp = QuaberixContext.QuoteAdapter.GetKLineByRange(code, market, date, date, KLinePeriod.KLine_1Minute, RightRecoveryMode.None);
                        kLines.AddRange(temp);

                    }
                    catch
                    {
                        // A failing date is skipped silently, including a null result that
                        // AddRange rejects, so the list can cover fewer days than requested.
                        continue;
                    }

                }
                return kLines;
            }
            catch (Exception ex)
            {

                // Reached when dates itself cannot be enumerated. Callers then get null, which
                // GetAllDatesKLineInfo checks for.
                SELLAFENUserContext.Logger.LogException(ex);
                return null;
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<int> GetAllDateList(FutureSpreadMonitorItem strategy)
        {
            // Builds the dates common to all legs, taken from each leg's last 20 daily bars
            // between GlobalParamsQT.StartTime and EndTime.
            List<int> dateList = new List<int>();
            bool firstLeg = true;
            foreach (var detail in strategy.StrategyDetailList)
            {
                Dictionary<DateTime, KLineInfo> kLineInfoDic = new Dictionary<DateTime, KLineInfo>();
                // Dates are passed as yyyyMMdd numbers. This query has no try block, so a failure
                // or a null result ends the method with an exception.
                var kLines = QuaberixContext.QuoteAdapter.GetKLineByRange(detail.StockCode.ToUpper(), detail.MarketNo.Split('.').FirstOrDefault(),
                               long.Parse(GlobalParamsQT.StartTime.ToString("yyyyMMdd")), long.Parse(GlobalParamsQT.EndTime.ToString("yyyyMMdd")), KLinePeriod.KLine_Day,
                        RightRecoveryMode.None);
                var klinesList = kLines.ToList();
                // Takes the last 20 bars the adapter returned; with 20 or fewer, all of them are
                // kept.
                var resultKline = klinesList.Count > 20 ? klinesList.GetRange(klinesList.Count - 20, 20) : klinesList;
                List<int> tDate = new List<int>();
                foreach (var item in resultKline)
                {
                    tDate.Add(item.Date);
                }
                // The first leg seeds the list even when it has no bars, in which case the result
                // stays empty.
                if (firstLeg) { firstLeg = false; dateList.InsertRange(0, tDate); continue; }
                // The intersection keeps the current leg's order. Example: if leg A has 20 dates
                // and leg B lacks one of them, 19 remain.
                var finalDateList = tDate.Where(x => dateList.Any(y => y == x)).ToList();
                dateList.Clear();
                dateList.InsertRange(0, finalDateList);
            }
            return dateList;
        }


        /// <summary>
        /// 根据品种净差的量来获取结果集
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, Dictionary<DateTime, KLineInfo>> GetAllDayKLineInfo(FutureSpreadMonitorItem strategy, DateTime startTime, DateTime endTime)
        {
            Dictionary<string, Dictionary<DateTime, KLineInfo>> stockKLineInfoDic = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
            List<int> dateList = new List<int>();
            // A null strategy, a null detail list or an empty list gives an empty dictionary.
            if (!(strategy != null && strategy.StrategyDetailList != null) || strategy.StrategyDetailList.Count == 0) return stockKLineInfoDic;
            foreach (var detail in strategy.StrategyDetailList)
            {
                try
                {
                    Dictionary<DateTime, KLineInfo> kLineInfoDic = new Dictionary<DateTime, KLineInfo>();
                    IList<KLineInfo> kLines = new List<KLineInfo>();
                    // First pass: collect each leg's daily bar dates in the range, to be
                    // intersected across legs.
                    kLines = QuaberixContext.QuoteAdapter.GetKLineByRange(detail.StockCode.ToUpper(), detail.MarketNo.Split('.').FirstOrDefault(),
                         long.Parse(startTime.ToString("yyyyMMdd")), long.Parse(endTime.ToString("yyyyMMdd")), KLinePeriod.KLine_Day,
                  RightRecoveryMode.None);

                    // Legs without bars, and legs whose query throws, are ignored for the
                    // intersection instead of emptying it.
                    if (kLines == null || kLines.Count <= 0)
                    {
                        continue;
                    }
                    List<int> tDate = new List<int>();
                    foreach (var item in kLines)
                    {
                        tDate.Add(item.Date);
                    }
                    // A leg that finds the list empty seeds it with its own dates.
                    if (dateList.Count == 0) { dateList.InsertRange(0, tDate); continue; }
                    var finalDateList = tDate.Where(x => dateList.Any(y => y == x)).ToList();
                    dateList.Clear();
                    dateList.InsertRange(0, finalDateList);

                }
                catch (Exception)
                {

                    continue;
                }


            }

            // With no common date, no bars are loaded for any leg.
            if (dateList == null || dateList.Count == 0) return stockKLineInfoDic;

            foreach (var detail in strategy.StrategyDetailList)
            {
                try
                {
                    Dictionary<DateTime, KLineInfo> kLineInfoDic = new Dictionary<DateTime, KLineInfo>();
                    IList<KLineInfo> kLines = new List<KLineInfo>();
                    // Second pass: bars are fetched again from the first date in the common list
                    // up to endTime, and only bars on common dates are kept.
                    kLines = QuaberixContext.QuoteAdapter.GetKLineByRange(detail.StockCode.ToUpper(), detail.MarketNo.Split('.').FirstOrDefault(),
                         dateList.FirstOrDefault(), long.Parse(endTime.ToString("yyyyMMdd")), KLinePeriod.KLine_Day,
                  RightRecoveryMode.None);
                    if (kLines != null && kLines.Count > 0)
                    {
                        foreach (var item in kLines)
                        {
                            if (dateList.Contains(item.Date))
                                kLineInfoDic.Add(item.DateTime, item);
                        }

                    }

                    // Every leg gets an entry, empty if it returned no bars. A repeated stock code
                    // replaces the earlier entry, unlike GetAllDatesKLineInfo, where the first is
                    // kept.
                    if (!stockKLineInfoDic.ContainsKey(detail.StockCode))
                    {
                        stockKLineInfoDic.Add(detail.StockCode, kLineInfoDic);
                    }
                    else
                    {
                        stockKLineInfoDic[detail.StockCode] = kLineInfoDic;
                    }
                }
                catch (Exception ex)
                {

                    SELLAFENUserContext.Logger.LogException(ex);
                }

            }
            return stockKLineInfoDic;
        }

        /// <summary>
        /// 求标准差
        /// </summary>
        /// <param name="arrData">数组</param>
        /// <returns>标准差</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double StDev(List<double> arrData)
        {
            double total = 0;
            double mean = 0;
            double cumulant = 0;
            double stDev = 0;
            // Computes the sample standard deviation with an n−1 denominator; an empty list gives
            // 0, and a null list throws.
            if (arrData.Count == 0)
            {
                return stDev;
            }
            int length = arrData.Count;
            for (int i = 0; i < length; i++)
            {
                total = total + arrData[i];
            }
            mean = total / length;
            for (int i = 0; i < length; i++)
            {
                cumulant = cumulant + (arrData[i] - mean) * (arrData[i] - mean);
            }
            if (length == 1) return stDev;//只有一个数据时分母为0，直接返回0
            // Example: [1, 2, 3] has mean 2 and squared deviations summing to 2; 2 / (3 − 1) = 1,
            // whose square root is 1.
            stDev = Math.Sqrt(Convert.ToDouble(cumulant / (length - 1)));
            return stDev;
        }


        /// <summary>
        /// 求样本方差
        /// </summary>
        /// <param name="arrData">数组</param>
        /// <returns>方差</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? StVariance(List<double> arrData)
        {
            double total = 0;
            double mean = 0;
            double cumulant = 0;
            double stDev = 0;
            // Same accumulation as StDev without the square root, but the edge cases differ: an
            // empty list gives 0 and a single value gives NaN.
            if (arrData.Count == 0)
            {
                return stDev;
            }
            int length = arrData.Count;
            for (int i = 0; i < length; i++)
            {
                total = total + arrData[i];
            }
            mean = total / length;
            for (int i = 0; i < length; i++)
            {
                cumulant = cumulant + (arrData[i] - mean) * (arrData[i] - mean);
            }
            if (length == 1) return double.NaN;//只有一个数据时分母为0，返回NaN
            // Example: [2, 4] has mean 3 and squared deviations summing to 2, so the variance is 2
            // / 1 = 2.
            return cumulant / (length - 1);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? GetAvgPrice<T>(T latestPriceDic) where T : IDictionary<DateTime, double>
        {
            // TradeParam.Average is the window length: fewer values than it gives NaN, and the
            // zero-or-negative check runs only after this one.
            if (latestPriceDic == null || latestPriceDic.Count == 0
                 || latestPriceDic.Count < GlobalParamsQT.TradeParam.Average)
                return double.NaN;

            if (GlobalParamsQT.TradeParam.Average <= 1e-8)
                return double.NaN;

            var latestPrices = latestPriceDic.Values.ToList();
            // The window is Average cast to int, taken from the end of the values. Example:
            // Average 3 with values 10, 11, 12, 13 averages 11, 12 and 13 to 12.
            var valueList = latestPrices.GetRange(latestPrices.Count - (int)GlobalParamsQT.TradeParam.Average, (int)GlobalParamsQT.TradeParam.Average);
            var result = 0.0;
            foreach (var item in valueList)
            {
                result += item;
            }
            return result / GlobalParamsQT.TradeParam.Average;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? GetAvgPrice(List<double> latestPrices)
        {
            // Same rules as the generic overload, applied to a list directly.
            if (latestPrices == null || latestPrices.Count == 0
                 || latestPrices.Count < GlobalParamsQT.TradeParam.Average)
                return double.NaN;

            if (GlobalParamsQT.TradeParam.Average <= 1e-8)
                return double.NaN;

            var valueList = latestPrices.GetRange(latestPrices.Count - (int)GlobalParamsQT.TradeParam.Average, (int)GlobalParamsQT.TradeParam.Average);
            double result = 0;
            foreach (var item in valueList)
            {
                result += item;
            }
            return result / GlobalParamsQT.TradeParam.Average;
        }


        /// <summary>
        /// 计算LLT
        /// </summary>
        /// <param name="latestPrices"></param>
        /// <param name="datetime"></param>
        /// <param name="llt1"></param>
        /// <param name="llt2"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateLLT(List<double> latestPrices, DateTime datetime, double llt1, double llt2)
        {
            // With fewer than three prices the last price is returned unfiltered, or 0 for an
            // empty list.
            if (latestPrices.Count < 3)
                return latestPrices.LastOrDefault();

            var data = latestPrices;
            int l = data.Count;
            // For Average 3 the divisor is 4, so alpha is 0.5, giving Xa 0.4375, Xb 0.125, Xc
            // 0.3125, Xd 1 and Xe 0.25.
            double alpha = 2 / (1 + GlobalParamsQT.TradeParam.Average == -1 ? 0 : 1 + GlobalParamsQT.TradeParam.Average);
            double Xa = alpha - Math.Pow(alpha, 2) / 4;
            double Xb = Math.Pow(alpha, 2) / 2;
            double Xc = alpha - 3 * Math.Pow(alpha, 2) / 4;
            double Xd = 2 * (1 - alpha);
            double Xe = Math.Pow(1 - alpha, 2);

            // A second-order recursion over the three latest prices and two earlier outputs, with
            // llt2 weighted by Xd and llt1 by −Xe. The price weights sum to alpha² and the output
            // weights to 1 − alpha². So constant prices of 100 with llt1 = llt2 = 100 give 25 +
            // 100 − 25 = 100.
            double prevLLT = Xa * data[l - 1] + Xb * data[l - 2] - Xc * data[l - 3] + Xd * llt2 - Xe * llt1;
            return prevLLT;
        }

        /// <summary>
        /// 判断当前时间是否在内容时间内
        /// </summary>
        /// <param name="timeNow">当前时间</param>
        /// <param name="detailList">方案明细</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInTradeTime(DateTime timeNow, List<FutureSpreadItemDetail> detailList)
        {
            try
            {
                // Times are compared as HHmm integers, for example 9:35 becomes 935 and 14:05
                // becomes 1405.
                int timeInt = timeNow.Hour * 100 + timeNow.Minute;


                // Every leg must fall inside one of its own sections; an empty detail list gives
                // true.
                foreach (var item in detailList)
                {
                    if (!GlobalParamsQT.TradeSectionsDic.ContainsKey(item.StockCode))
                    {
                        var offerInfo = QuoteHelper.GetSnapshot(item.StockCode, item.MarketNo.Split('.').FirstOrDefault());
                        // A leg with no snapshot is skipped and does not block the result.
                        if (offerInfo == null) continue;
                        var tradeSections = offerInfo.MarketInfo?.TradeSections.ToList();
                        // Sections are cached for each code in the shared dictionary on first
                        // lookup; a null list is not cached and is reported as outside trading
                        // time.
                        if (tradeSections == null) return false;
                        GlobalParamsQT.TradeSectionsDic.Add(item.StockCode, tradeSections);
                    }
                    // Both bounds are inclusive, so a section from 900 to 1130 accepts 1130.
                    if (!GlobalParamsQT.TradeSectionsDic[item.StockCode].Where(q => q.OpenTime <= timeInt && q.CloseTime >= timeInt).Any())
                        return false;

                }
                return true;

            }
            catch (Exception)
            {

                // Any exception, such as one from a null MarketNo, is reported as outside trading
                // time.
                return false;
            }

        }

        /// <summary>
        /// 获取交易时间点的k线信息
        /// </summary>
        /// <param name="time"></param>
        /// <param name="tradeSections"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInMixtedTradeTime(DateTime time, List<TradeSection> tradeSections)
        {
            try
            {
                // Uses the same inclusive HHmm test as IsInTradeTime against one given list; an
                // empty list gives false, and a null list ends in the catch with false.
                int timeInt = time.Hour * 100 + time.Minute;
                if (!tradeSections.Where(q => q.OpenTime <= timeInt && q.CloseTime >= timeInt).Any())
                    return false;

                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }

        /// <summary>
        /// 获取交集交易时间
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TradeSection> GetMixedTradeTime(List<FutureSpreadItemDetail> detailList)
        {
            List<TradeSection> tradeSections = new List<TradeSection>();
            // Set by the first leg whose sections are found; legs skipped before it contribute
            // nothing.
            bool seeded = false;
            try
            {
                foreach (var item in detailList)
                {
                    if (!GlobalParamsQT.TradeSectionsDic.ContainsKey(item.StockCode))
                    {
                        var offerInfo = QuoteHelper.GetSnapshot(item.StockCode, item.MarketNo.Split('.').FirstOrDefault());
                        // Legs without a snapshot or without sections are skipped and do not
                        // narrow the result.
                        if (offerInfo == null) continue;
                        var list = offerInfo.MarketInfo?.TradeSections.ToList();
                        if (list == null) continue;
                        GlobalParamsQT.TradeSectionsDic.Add(item.StockCode, list);
                    }
                    if (!seeded)
                    {
                        seeded = true;
                        // The first usable leg's sections are copied, so later reassignment never
                        // touches the cached list.
                        tradeSections.AddRange(GlobalParamsQT.TradeSectionsDic[item.StockCode]);
                    }
                    else
                    {
                        var list = new List<TradeSection>();
                        var newTradeSections = GlobalParamsQT.TradeSectionsDic[item.StockCode];
                        // Every overlapping pair of new and current sections yields [larger open,
                        // smaller close]. Example: current 900–1130 and 1330–1500 with new
                        // 930–1130 give 930–1130. Sections that only touch, such as 1130 against
                        // 1130, still pass the strict comparison and yield a zero-length section.
                        foreach (var ts in newTradeSections)
                        {
                            foreach (var ot in tradeSections)
                            {
                                if (ts.OpenTime > ot.CloseTime
                                    || ts.CloseTime < ot.OpenTime)//不重合则跳过
                                    continue;

                                list.Add(new TradeSection
                                {
                                    OpenTime = ts.OpenTime > ot.OpenTime ? ts.OpenTime : ot.OpenTime,//取重合期间的开盘时间的最大值
                                    CloseTime = ts.CloseTime > ot.CloseTime ? ot.CloseTime : ts.CloseTime //取重合期间的收盘时间的最小值
                                });
                            }
                        }

                        // If there is no overlap the list becomes empty and stays empty for the
                        // later legs.
                        tradeSections = list;
                    }

                }
                return tradeSections;
            }
            catch (Exception ex)
            {
                // On an exception the sections built so far are returned, so a failure midway can
                // leave a wider set than the full intersection.
                SELLAFENUserContext.Logger.LogException(ex);
                return tradeSections;
            }

        }
    }
}
