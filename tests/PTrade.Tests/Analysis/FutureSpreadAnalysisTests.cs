using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
using SELLAFEN.FutureSpreadAnalysis;
using Xunit;

namespace PTrade.Tests.Analysis
{
    // The two-leg spread series of SELLAFEN.FutureSpreadAnalysis, priced through the user formula.
    public class FutureSpreadAnalysisTests
    {
        private static FutureSpreadMonitorItem Pair(string formula, string twoLegOperator)
        {
            return new FutureSpreadMonitorItem
            {
                Params = new Params { Formula = formula, TwoLegOperator = twoLegOperator },
                StrategyDetailList = new List<FutureSpreadItemDetail>
                {
                    new FutureSpreadItemDetail { StockCode = "IF2401", Leg = "1", Number = 1, Multiple = 1 },
                    new FutureSpreadItemDetail { StockCode = "IH2401", Leg = "2", Number = 2, Multiple = 1 },
                }
            };
        }

        private static Dictionary<DateTime, KLineInfo> Bars(DateTime start, params decimal[] closes)
        {
            var bars = new Dictionary<DateTime, KLineInfo>();
            for (int i = 0; i < closes.Length; i++)
                bars[start.AddMinutes(i)] = new KLineInfo { ClosePrice = closes[i] };
            return bars;
        }

        [Fact]
        public void SpreadSeriesFollowsTheFormulaOverTheLegsMinuteCloses()
        {
            var start = new DateTime(2024, 1, 2, 9, 30, 0);
            var item = Pair("A-B", "1");
            var kLines = new Dictionary<string, Dictionary<DateTime, KLineInfo>>
            {
                ["IF2401"] = Bars(start, 3500m, 3510m, 3490m),
                ["IH2401"] = Bars(start, 1200m, 1201m),
            };

            var series = new List<double>();
            for (int i = 0; i < 3; i++)
            {
                CommonFunction.CalculateValueByTime(kLines, start.AddMinutes(i), item, out bool show, out FutureSpreadChartData data);
                if (show) series.Add(data.LatestPrice);
            }

            // The second leg has two lots, and its third minute is missing, so that point is left out.
            Assert.Equal(new[] { 3500.0 - 2400.0, 3510.0 - 2402.0 }, series);
        }

        [Fact]
        public void ARatioWithAZeroSecondLegIsNotEvaluated()
        {
            var start = new DateTime(2024, 1, 2, 9, 30, 0);
            var item = Pair("A/B", "2");
            var kLines = new Dictionary<string, Dictionary<DateTime, KLineInfo>>
            {
                ["IF2401"] = Bars(start, 3500m),
                ["IH2401"] = Bars(start, 0m),
            };

            CommonFunction.CalculateValueByTime(kLines, start, item, out bool show, out FutureSpreadChartData data);
            Assert.False(show);

            // Priced directly, the division operator with a zero second leg gives 0 instead of a division error.
            item.StrategyDetailList[0].LatestPrice = 3500m;
            item.StrategyDetailList[1].LatestPrice = 0m;
            Assert.Equal(0m, CommonFunction.CalculatePrice(item.Params, item.StrategyDetailList));
            item.StrategyDetailList[1].LatestPrice = 1000m;
            Assert.Equal(1.75m, CommonFunction.CalculatePrice(item.Params, item.StrategyDetailList));
        }

        [Fact]
        public void AStrategyMadeOnTheScreenWeightsEachLegByItsCoefficient()
        {
            // The screen's formula for coefficients 2 and 3: A is the first leg's value (1 lot), B the
            // second's (2 lots).
            var item = Pair(CommonFunction.SpreadFormula(2m, "-", 3m), "1");
            item.StrategyDetailList[0].LatestPrice = 3500m;
            item.StrategyDetailList[1].LatestPrice = 1200m;
            CommonFunction.CalculateMultiBuySellPrice(item);
            Assert.Equal(2 * 3500m - 3 * 2400m, item.LatestPrice);

            item = Pair(CommonFunction.SpreadFormula(3m, "/", 2m), "2");
            item.StrategyDetailList[0].LatestPrice = 3200m;
            item.StrategyDetailList[1].LatestPrice = 1200m;
            CommonFunction.CalculateMultiBuySellPrice(item);
            Assert.Equal(3 * 3200m / (2 * 2400m), item.LatestPrice);
        }

        [Fact]
        public void TheMixedTradeTimeIsWhatEveryLegShares()
        {
            GlobalParamsQT.TradeSectionsDic["SA2401"] = new List<TradeSection> { new TradeSection { OpenTime = 900, CloseTime = 1130 } };
            GlobalParamsQT.TradeSectionsDic["SB2401"] = new List<TradeSection> { new TradeSection { OpenTime = 1330, CloseTime = 1500 } };
            GlobalParamsQT.TradeSectionsDic["SC2401"] = new List<TradeSection> { new TradeSection { OpenTime = 900, CloseTime = 1500 } };
            Func<string[], List<TradeSection>> mixed = codes => CommonFunction.GetMixedTradeTime(codes.Select(c => new FutureSpreadItemDetail { StockCode = c }).ToList());

            Assert.Equal(1130, mixed(new[] { "SC2401", "SA2401" }).Single().CloseTime);
            // The first two legs share no session, so the third cannot bring one back.
            Assert.Empty(mixed(new[] { "SA2401", "SB2401", "SC2401" }));
        }
    }
}
